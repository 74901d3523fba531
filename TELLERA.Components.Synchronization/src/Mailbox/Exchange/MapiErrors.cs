using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Text for the HRESULTs that MAPI calls fail with: the MAPI error name where it is known, and
    /// the code in hex in every case.
    /// </summary>
    public static class MapiErrors
    {
        public static string ErrorText(int errorCode)
        {
            string hex = "0x" + errorCode.ToString("X8");
            return Enum.IsDefined(typeof(MapiWrapper.HR), errorCode)
                ? Enum.GetName(typeof(MapiWrapper.HR), errorCode) + " (" + hex + ")"
                : hex;
        }
    }
}
