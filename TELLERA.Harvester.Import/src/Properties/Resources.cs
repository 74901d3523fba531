using System.Drawing;
using System.Resources;

namespace TELLERA.Harvester.Import.Properties
{
    /// <summary>
    /// The import editor's menu and toolbar images, read from its Properties.Resources; the sources
    /// hold none of them, so each is null until one is added there.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager s_resources = new ResourceManager("TELLERA.Harvester.Import.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap New
        {
            get { return (Bitmap)s_resources.GetObject("New"); }
        }

        internal static Bitmap Open
        {
            get { return (Bitmap)s_resources.GetObject("Open"); }
        }

        internal static Bitmap Save
        {
            get { return (Bitmap)s_resources.GetObject("Save"); }
        }

        internal static Bitmap Edit
        {
            get { return (Bitmap)s_resources.GetObject("Edit"); }
        }
    }
}
