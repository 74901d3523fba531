using System.Drawing;
using System.Resources;

namespace TELLERA.Harvester.Console.Properties
{
    /// <summary>
    /// The console's images, read from its Properties.Resources; the sources hold none of them, so
    /// each is null until one is added there.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager s_resources = new ResourceManager("TELLERA.Harvester.Console.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap archive
        {
            get { return (Bitmap)s_resources.GetObject("archive"); }
        }

        internal static Bitmap bcknd_header
        {
            get { return (Bitmap)s_resources.GetObject("bcknd_header"); }
        }
    }
}
