/*
 * Creates per-mailbox archive metadata for an Exchange user, identified by primary SMTP address,
 * with an initial time slice. Unlike UpdateEndDateTime in the base class, CreateNew caps the end
 * at Now itself, with no trailing hours and no minimum span.
 */
using System;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.LyncArchive.Metadata
{
    [Serializable]
    public class ExchangeUserLyncArchiveMetadata : BaseArchivingMetadata
    {
        public string PrimarySmtpEmailAddress;
        /// <summary>
        /// Left null by CreateNew, as is AutodiscoverUri.
        /// </summary>
        public ExchangeVersion? ExchangeVersion;
        public string AutodiscoverUri;

        public static ExchangeUserLyncArchiveMetadata CreateNew(
            string primarySmtpEmailAddress, DateTime startDateTime, int archiveDaysRange)
        {
            // Both null and empty addresses raise ArgumentNullException.
            if (String.IsNullOrEmpty(primarySmtpEmailAddress))
            {
                throw new ArgumentNullException("primarySmtpEmailAddress");
            }

            DateTime now = Components.Utils.DateTimeUtils.TruncateMilliseconds(DateTime.Now);
            // A start after Now is rejected; a start equal to Now with a non-negative range gives
            // a zero-length slice ending at Now.
            if (startDateTime > now)
            {
                throw new ArgumentOutOfRangeException("The startDateTime: " + startDateTime + " is larger than Now: " + now);
            }

            var exchangeUserLyncArchiveMetadata = new ExchangeUserLyncArchiveMetadata
            {
                PrimarySmtpEmailAddress = primarySmtpEmailAddress,
                StartDateTime = startDateTime
            };
            DateTime archiveDateTime = exchangeUserLyncArchiveMetadata.StartDateTime.AddDays(archiveDaysRange);
            exchangeUserLyncArchiveMetadata.EndDateTime = archiveDateTime < now ?
                                                          archiveDateTime : now;

            return exchangeUserLyncArchiveMetadata;
        }
    }
}
