/*
 * Formats byte counts as readable sizes with decimal units, through one shared instance.
 */
namespace TELLERA.Recovery.UI.Util
{
    public class SizeFormatter
    {
        static private readonly SizeFormatter s_instance = new SizeFormatter();
        static private readonly string [] UNITS = new string[] { "bytes", "KB", "MB", "GB", "TB"};

        public static SizeFormatter getInstance()
        {
            return s_instance;
        }

        private SizeFormatter()
        {
        }

        public string format(long size)
        {
            int unit = 0;
            double units = size;
            // Divides by 1000 while the value is above 1000, stopping at TB, so 1,500,000 becomes
            // 1.5 MB. Values of 1000 or less stay in bytes.
            while ((units > 1000) && (unit < UNITS.Length - 1))
            {
                units /= 1000.0; 
                ++unit;
            }
            return units.ToString("#,###.# " + UNITS[unit]);
        }
    }
}
