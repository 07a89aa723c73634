/*
 * A modal WinForms dialog that hosts a WebView2 browser on a product page, either the
 * configuration page for a given series or the selection start page, and returns the text the user
 * copies from it. The constructor hooks the initialization-completed handler and then starts
 * creating the browser environment. Once the browser is ready, that handler sets the page, listens
 * for web messages and injects a click-reporting script. Each reported click relabels a page
 * button. A click on the clipboard icon copies the current clipboard text into
 * ProductConfiguration and closes the form. The toolbar buttons go back or home.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using WK.Libraries.SharpClipboardNS;

namespace ProductConfigurator
{
    public class ProductConfiguratorBrowserWebView : Form
    {
        /// <summary>
        /// Mirrors the {Key, Value} object posted by the injected script; Newtonsoft matches the
        /// JSON properties to these public fields by name.
        /// </summary>
        public struct JsonObject
        {
            public string Key;

            public string Value;
        }

        /// <summary>
        /// Stays empty unless a qualifying clipboard-icon click happens, so a caller reading it
        /// after the dialog closes gets "" on cancel.
        /// </summary>
        public string ProductConfiguration;

        private SharpClipboard clipboard;

        private string clickedHtml;

        private string url;

        private string urlHome;

        private string id;

        private IContainer components = null;

        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private WebView2 webView;

        /// <summary>
        /// A null or empty seriesID opens the selection start page instead of a series
        /// configuration page.
        /// </summary>
        public ProductConfiguratorBrowserWebView(string seriesID)
        {
            InitializeComponent();
            Clipboard.Clear();
            ProductConfiguration = "";
            clipboard = new SharpClipboard();
            // Subscribed before InitializeWebView starts the async setup, so the handler is in
            // place when initialization completes.
            webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
            id = seriesID;
            urlHome = "http://catalog-builder.example/main/public/#/productSelection";
            if (string.IsNullOrEmpty(seriesID))
            {
                url = urlHome;
            }
            else
            {
                url = "http://catalog-builder.example/main/public/#/productConfiguration/" + seriesID;
            }
            InitializeWebView();
        }

        private async void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (webView != null)
            {
                webView.Source = new Uri(url);
                if (webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                    webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    // Registered to run on every new document, so the listener is present again
                    // after each navigation; it reports the innerHTML of the clicked element's
                    // grandparent.
                    await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("\r\n                        document.addEventListener('click', function (event) {\r\n                            let elem = event.target.parentNode.parentNode;\r\n                                if (elem != null) {\r\n                                    let jsonObject =\r\n                                    {\r\n                                        Key: 'click',\r\n                                        Value: elem.innerHTML\r\n                                    };\r\n                                    window.chrome.webview.postMessage(jsonObject);\r\n                                }\r\n                            });");
                }
            }
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // The posted object arrives as JSON text, e.g. {"Key":"click","Value":"..."}; messages
            // with any other Key are ignored.
            JsonObject jsonObject = JsonConvert.DeserializeObject<JsonObject>(e.WebMessageAsJson);
            if (jsonObject.Key != "click")
                return;
            ChangeCopyToExport();
            // URL-decodes first, then unescapes any remaining percent sequences.
            clickedHtml = Uri.UnescapeDataString(WebUtility.UrlDecode(jsonObject.Value));
            // Accepts only markup carrying both icon classes and shorter than 5000 characters, and
            // only when clipboard text exists.
            if (clipboard.ClipboardText != null && clickedHtml.Contains("icon-svg icon-clipboard") && clickedHtml.Length < 5000)
            {
                ProductConfiguration = clipboard.ClipboardText;
                Close();
            }
        }

        /// <summary>
        /// Called for every click message without being awaited; it rewrites the label and tooltip
        /// of the element with id CopyToClipboard.
        /// </summary>
        private async void ChangeCopyToExport()
        {
            await webView.CoreWebView2.ExecuteScriptAsync("document.getElementById('CopyToClipboard').getElementsByClassName('ab-text')[0].innerHTML = 'Export'");
            await webView.CoreWebView2.ExecuteScriptAsync("document.getElementById('CopyToClipboard').title = 'Export Catalog Number to Visual Lighting'");
        }

        private async void InitializeWebView()
        {
            await InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            // A null browser folder selects the installed WebView2 runtime; user data goes to a
            // fixed local folder.
            await webView.EnsureCoreWebView2Async(await CoreWebView2Environment.CreateAsync(null, "c:\\temp\\"));
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            webView.Source = new Uri(urlHome);
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Does nothing when there is no history entry to return to.
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The toolbar is 32 pixels high and the browser starts at y = 32, anchored on all sides,
        /// so it fills the rest of the resizable window.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ProductConfiguratorBrowserWebView));
            toolStrip1 = new ToolStrip();
            toolStripButton1 = new ToolStripButton();
            toolStripButton2 = new ToolStripButton();
            webView = new WebView2();
            toolStrip1.SuspendLayout();
            ((ISupportInitialize)webView).BeginInit();
            SuspendLayout();
            toolStrip1.AutoSize = false;
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[]
            {
            toolStripButton1,
            toolStripButton2
            });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(1184, 32);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";
            toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton1.Image = global::ProductConfigurator.Properties.Resources.outline_arrow_back_black_24dp;
            toolStripButton1.ImageScaling = ToolStripItemImageScaling.None;
            toolStripButton1.ImageTransparentColor = Color.Magenta;
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Size = new Size(28, 29);
            toolStripButton1.ToolTipText = "Back";
            toolStripButton1.Click += toolStripButton1_Click;
            toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton2.Image = global::ProductConfigurator.Properties.Resources.outline_home_black_24dp;
            toolStripButton2.ImageScaling = ToolStripItemImageScaling.None;
            toolStripButton2.ImageTransparentColor = Color.Magenta;
            toolStripButton2.Name = "toolStripButton2";
            toolStripButton2.Size = new Size(28, 29);
            toolStripButton2.Click += toolStripButton2_Click;
            webView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            webView.CreationProperties = null;
            webView.DefaultBackgroundColor = Color.White;
            webView.Location = new Point(0, 32);
            webView.Name = "webView";
            webView.Size = new Size(1184, 925);
            webView.TabIndex = 2;
            webView.ZoomFactor = 1.0;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1184, 961);
            Controls.Add(webView);
            Controls.Add(toolStrip1);
            Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            Name = "ProductConfiguratorBrowserWebView";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Product Configurator";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((ISupportInitialize)webView).EndInit();
            ResumeLayout(false);
        }
    }
}
