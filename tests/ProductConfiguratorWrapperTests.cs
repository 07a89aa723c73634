using Microsoft.Web.WebView2.WinForms;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace ProductConfigurator.Tests
{
    public class ProductConfiguratorWrapperTests
    {
        /// <summary>
        /// Where the dialog opens without a series, and where toolbar button 1 navigates.
        /// </summary>
        private const string Selection = "http://catalog-builder.example/main/public/#/productSelection";

        /// <summary>
        /// A click message whose Value holds the clipboard icon markup; MessageRules varies its
        /// key, padding and encoding.
        /// </summary>
        private const string ClipboardClick = "{'Key':'click','Value':'<i class=\"icon-svg icon-clipboard\"></i>'}";

        // Calls Show as the calling program does, on an STA thread, and runs one step a timer tick
        // while the dialog is open; closes it after the last step.
        private static string Show(string seriesID, params Action<Form, WebView2>[] steps)
        {
            // Written on the STA thread and read here only after Join, which makes the writes
            // visible.
            string result = null;
            int ran = 0;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // Created on this thread, so its ticks run in the message loop that keeps going
                // while Show waits for the dialog.
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.OfType<ProductConfiguratorBrowserWebView>().Single();
                    try
                    {
                        // With three steps, ticks one to three run them and tick four closes the
                        // dialog, which lets Show return.
                        if (ran == steps.Length || error != null)
                            form.Close();
                        else
                            steps[ran++](form, form.Controls.OfType<WebView2>().Single());
                    }
                    catch (Exception exception)
                    {
                        // Kept instead of thrown, so the dialog still closes on the next tick and
                        // the failure shows on the test thread.
                        error = exception;
                    }
                };
                timer.Start();
                result = new ProductConfiguratorWrapper().Show(seriesID);
                timer.Stop();
            });
            // Clipboard calls need an STA thread and throw ThreadStateException on any other.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            Assert.Equal(steps.Length, ran);
            return result;
        }

        private static void Click(Form form, int toolbarButton)
        {
            // Item 0 is Back and item 1 is Home, as HomeAndBack shows.
            form.Controls.OfType<ToolStrip>().Single().Items[toolbarButton].PerformClick();
        }

        [Fact]
        public void OpensAtSeries()
        {
            Assert.Equal("", Show("1234", (form, webView) =>
            {
                Assert.Equal("Product Configurator", form.Text);
                // A new Form carries the default icon, so this proves that the dialog sets its
                // own.
                Assert.NotSame(new Form().Icon, form.Icon);
                Assert.All(form.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>(), item => Assert.NotNull(item.Image));
                Assert.Equal("http://catalog-builder.example/main/public/#/productConfiguration/1234", webView.Source.OriginalString);
                Assert.False(webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled);
                Assert.Contains("window.chrome.webview.postMessage(jsonObject)", webView.CoreWebView2.DocumentCreatedScripts.Single());
            }));
        }

        [Fact]
        public void OpensAtProductSelectionWithoutSeries()
        {
            Show(null, (form, webView) => Assert.Equal(Selection, webView.Source.OriginalString));
        }

        [Fact]
        public void ExportsClipboardTextOnClipboardClick()
        {
            Assert.Equal("CAT-123", Show("1234", (form, webView) =>
            {
                bool closing = false;
                form.FormClosing += (sender, e) => closing = true;
                Clipboard.SetText("CAT-123");
                webView.CoreWebView2.PostWebMessageFromPage(ClipboardClick);
                Assert.True(closing);
                Assert.Equal(new[]
                {
                    "document.getElementById('CopyToClipboard').getElementsByClassName('ab-text')[0].innerHTML = 'Export'",
                    "document.getElementById('CopyToClipboard').title = 'Export Catalog Number to Visual Lighting'"
                }, webView.CoreWebView2.ExecutedScripts);
            }));
        }

        [Fact]
        public void OtherClickOrEmptyClipboardStaysOpenAndClosingReturnsEmpty()
        {
            // The empty third step keeps the dialog open one more tick, which proves the second
            // message did not close it. The closing then gives "".
            Assert.Equal("", Show("1234",
                (form, webView) =>
                {
                    Clipboard.SetText("CAT-123");
                    // Text is on the clipboard, but a click on anything other than the clipboard
                    // icon exports nothing.
                    webView.CoreWebView2.PostWebMessageFromPage("{'Key':'click','Value':'<span>Options</span>'}");
                },
                (form, webView) =>
                {
                    // A clipboard click with no text on the clipboard leaves the dialog open.
                    Clipboard.Clear();
                    webView.CoreWebView2.PostWebMessageFromPage(ClipboardClick);
                },
                (form, webView) => { }));
        }

        [Fact]
        public void HomeAndBack()
        {
            Show("1234", (form, webView) =>
            {
                string series = webView.Source.OriginalString;
                // There is no history yet, so Back leaves Source unchanged.
                Click(form, 0);
                Assert.Equal(series, webView.Source.OriginalString);
                Click(form, 1);
                Assert.Equal(Selection, webView.Source.OriginalString);
                Click(form, 0);
                Assert.Equal(series, webView.Source.OriginalString);
            });
        }

        [Fact]
        public void MessageRules()
        {
            Assert.Equal("CAT-123", Show("1234",
                (form, webView) =>
                {
                    Clipboard.SetText("CAT-123");
                    // A key other than click runs no relabelling scripts.
                    webView.CoreWebView2.PostWebMessageFromPage(ClipboardClick.Replace("'click'", "'hover'"));
                    Assert.Empty(webView.CoreWebView2.ExecutedScripts);
                    // This message must leave the dialog open, or step two could not run and the
                    // check on the run count would fail. The %20 message is therefore the one that
                    // exports CAT-123.
                    webView.CoreWebView2.PostWebMessageFromPage(ClipboardClick.Replace("<i", new string(' ', 5000) + "<i"));
                },
                (form, webView) => webView.CoreWebView2.PostWebMessageFromPage(ClipboardClick.Replace(" icon-clipboard", "%20icon-clipboard"))));
        }
    }
}
