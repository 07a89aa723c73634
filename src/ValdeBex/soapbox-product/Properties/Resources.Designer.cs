using System.Drawing;
using System.Resources;

namespace ProductConfigurator.Properties
{
    internal class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ProductConfigurator.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap outline_arrow_back_black_24dp => (Bitmap)resourceManager.GetObject("outline_arrow_back_black_24dp");

        internal static Bitmap outline_home_black_24dp => (Bitmap)resourceManager.GetObject("outline_home_black_24dp");
    }
}
