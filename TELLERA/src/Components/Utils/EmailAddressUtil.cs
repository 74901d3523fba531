/*
 * Removes in place every address that still contains a space after trimming, and logs a warning
 * for each one removed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using log4net;


namespace TELLERA.Components.Utils
{
    public static class EmailAddressUtil
    {
        private static ILog m_logger = LogManager.GetLogger(typeof(EmailAddressUtil));

        public static void RemoveEmailAddressesWithSpace(IList emailAddresses)
        {
            // The loop enumerates a snapshot, so removing from the caller's list does not disturb
            // it. Duplicates each trigger one Remove, so all copies are removed.
            List<string> emailAddressesList = new List<string>(emailAddresses.Cast<string>().ToList());
            foreach (string address in emailAddressesList)
            {
                if (address.Trim().Contains(" "))
                {
                    emailAddresses.Remove(address);
                    m_logger.Warn("Email address: " + address + " contains space which is invalid and it is removed from collection"); ;
                }
            }
        }
    }
}
