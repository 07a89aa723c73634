// Stand-in for the SharpClipboard package (WK.Libraries.SharpClipboardNS), which NuGet here does not serve:
// only the member that ProductConfiguratorBrowserWebView uses, handed on to System.Windows.Forms.Clipboard.
using System.Windows.Forms;

namespace WK.Libraries.SharpClipboardNS
{
    public class SharpClipboard
    {
        // The text now on the system clipboard, null when it holds none.
        public string ClipboardText => Clipboard.ContainsText() ? Clipboard.GetText() : null;
    }
}
