/*
 * Turns a manual classification user response into a lazily yielded sequence holding one
 * MailScanUser, built from the response's system ID and user ID.
 */
using System.Collections.Generic;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Components.Synchronization.MailScan;

namespace TELLERA.Components.MessageService
{
    public static class ManualClassificationUserResponseExtension
    {
        #region Public Methods

        public static IEnumerable<MailScanUser> GetUser(this ManualClassificationUserResponse response)
        {
            // The loop runs exactly once, and the response fields are read only when the sequence
            // is enumerated.
            for (int i = 0; i < 1; i++)
            {
                string systemID = response.systemID;
                yield return new MailScanUser(systemID, response.userID);
            }
        }

        #endregion
    }
}
