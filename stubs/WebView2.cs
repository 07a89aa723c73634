// Stand-in for Microsoft.Web.WebView2 where the Edge WebView2 runtime is missing (every system but Windows):
// only the members that ProductConfiguratorBrowserWebView uses. It renders and fetches nothing; it keeps the
// pages navigated to, so Back works, and the scripts it is given. Not in the real API: DocumentCreatedScripts and
// ExecutedScripts, and PostWebMessageFromPage, which delivers what a page posts with window.chrome.webview.postMessage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder)
        {
            // Ignores both folders and never fails, whereas the real CreateAsync looks for the
            // WebView2 runtime and throws when it is missing.
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        public string WebMessageAsJson { get; set; }
    }

    public class CoreWebView2
    {
        public readonly List<string> DocumentCreatedScripts = new List<string>();

        public readonly List<string> ExecutedScripts = new List<string>();

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        {
            DocumentCreatedScripts.Add(javaScript);
            return Task.FromResult(DocumentCreatedScripts.Count.ToString());
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            ExecutedScripts.Add(javaScript);
            // Runs nothing and always gives "null", unlike the real method, which returns the
            // script's result as JSON.
            return Task.FromResult("null");
        }

        public void PostWebMessageFromPage(string webMessageAsJson)
        {
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs { WebMessageAsJson = webMessageAsJson });
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private readonly Stack<Uri> history = new Stack<Uri>();

        private Uri source;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public CoreWebView2 CoreWebView2 { get; private set; }

        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public Color DefaultBackgroundColor { get; set; }

        public double ZoomFactor { get; set; }

        public bool CanGoBack => history.Count > 0;

        public Uri Source
        {
            get => source;
            set
            {
                if (source != null)
                {
                    history.Push(source);
                }
                source = value;
            }
        }

        public void GoBack()
        {
            source = history.Pop();
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            CoreWebView2 = new CoreWebView2();
            // Raises the event synchronously, before returning, whereas the real control completes
            // initialization later on the UI thread.
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            return Task.CompletedTask;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
