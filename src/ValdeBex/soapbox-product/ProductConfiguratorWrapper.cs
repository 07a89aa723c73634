/*
 * Exposes the configurator to COM clients under a fixed GUID; Show blocks until the dialog closes
 * and returns the captured text, or "" if nothing was captured.
 */
using System;
using System.Runtime.InteropServices;

namespace ProductConfigurator
{
    [Guid("806CC2D7-776A-4EC5-8694-7F203C79BBC5")]
    [ComVisible(true)]
    public class ProductConfiguratorWrapper
    {
        public string Show(string seriesID)
        {
            ProductConfiguratorBrowserWebView productConfiguratorBrowserWebView = new ProductConfiguratorBrowserWebView(seriesID);
            productConfiguratorBrowserWebView.ShowDialog();
            return productConfiguratorBrowserWebView.ProductConfiguration;
        }
    }
}
