/*
 * Exports Exchange items as .eml files. The batch DumpMIME fetches the MIME content and subject
 * for a list of item ids in one BindToItems call. It then passes each successful response to the
 * single-item DumpMIME, which writes the raw bytes to a GUID-named file. Error responses are
 * logged through GetErrorResponseText and counted. The two ref counters are only ever incremented,
 * so a caller can pass the same pair across several batches to get running totals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using log4net;

using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public static class DumpMIMEHelper
    {
        private const string EmlFileExtension = ".eml";
        private static readonly ILog _logger = LogManager.GetLogger(typeof(DumpMIMEHelper));

        /// <summary>
        /// A BindToItems failure for the whole batch is not caught here and goes to the caller; the
        /// loop below absorbs only per-item problems.
        /// </summary>
        public static void DumpMIME(ExchangeService service, List<ItemId> itemIds, string destinationFolderPath,
            ref int numOfExportedMessages, ref int numOfFailedMessages, string userPrimaryEmailAddress = "[not available]")
        {
            string userPrimaryEmailAddressLogInfo = "For user: " + userPrimaryEmailAddress;
            _logger.Info(string.Format(userPrimaryEmailAddressLogInfo + ", getting {0} item(s) by ItemId.", itemIds.Count));

            PropertySet getItemPropertySet = new PropertySet(BasePropertySet.IdOnly);
            getItemPropertySet.Add(ItemSchema.MimeContent);
            getItemPropertySet.Add(ItemSchema.Subject);

            ServiceResponseCollection<GetItemResponse> getItemResponse = service.BindToItems(itemIds, getItemPropertySet);

            _logger.Info(userPrimaryEmailAddressLogInfo + ", finished getting items.");

            foreach (GetItemResponse response in getItemResponse)
            {
                // Restarts from the user prefix on each pass, so item details from the previous
                // response do not carry over into this item's log text.
                string itemIdInfo = userPrimaryEmailAddressLogInfo;

                try
                {
                    // When a response has no item, the log text holds only the user prefix.
                    if (response.Item != null)
                    {
                        itemIdInfo += ", item id: " + response.Item.Id + " with subject: " + response.Item.Subject;
                    }

                    switch (response.Result)
                    {
                        case ServiceResult.Success:
                            // A fresh GUID names each file, so names do not depend on the item's
                            // subject or id; e.g. destinationFolderPath C:\out gives
                            // C:\out\<guid>.eml.
                            string uniqueFilename = string.Format(CultureInfo.CurrentCulture, @"{0}\{1}{2}",
                                destinationFolderPath,
                                FileHelper.SanitizeFileName(Guid.NewGuid().ToString()),
                                EmlFileExtension);

                            DumpMIME(response.Item, uniqueFilename, userPrimaryEmailAddress);
                            ++numOfExportedMessages;
                            break;
                        case ServiceResult.Error:
                            _logger.Error(GetErrorResponseText(response, itemIdInfo));
                            ++numOfFailedMessages;
                            break;
                        // The NotImplementedException thrown for Warning or an unknown result is
                        // caught just below. The item is logged but counted neither as exported
                        // nor as failed.
                        case ServiceResult.Warning:
                            throw new NotImplementedException(userPrimaryEmailAddressLogInfo + ", DumpMIME doesn't handle ServiceResult.Warning.");
                        default:
                            throw new NotImplementedException(userPrimaryEmailAddressLogInfo + ", DumpMIME encountered an unexpected ServiceResult.");
                    }
                }
                catch (Exception e)
                {
                    // Also reached when MimeContent is missing or the file write fails; neither
                    // counter changes in that case.
                    _logger.Error(itemIdInfo + ", unable to export the item", e);
                }
            }

            _logger.Info(userPrimaryEmailAddressLogInfo + ", finished storing MimeContent for each item.");
        }

        /// <summary>
        /// Needs an item loaded with MimeContent. A null MimeContent raises ApplicationException,
        /// and File.WriteAllBytes replaces any existing file at fileName.
        /// </summary>
        public static void DumpMIME(Item item, string fileName, string userPrimaryEmailAddress = "[not available]")
        {
            string userPrimaryEmailAddressIdSubject = "For user: " + userPrimaryEmailAddress +
                ", item id: " + item.Id + " with subject: " + item.Subject;

            if (item.MimeContent == null)
            {
                throw new ApplicationException(userPrimaryEmailAddressIdSubject + ", no MIME content to write");
            }

            _logger.Debug(userPrimaryEmailAddressIdSubject + ", going to write MimeContent to file.");

            File.WriteAllBytes(fileName, item.MimeContent.Content);

            _logger.Debug(string.Format(userPrimaryEmailAddressIdSubject + ", wrote item to file, {0}.", fileName));
        }

        public static string GetErrorResponseText(GetItemResponse response, string itemInfo)
        {
            // Builds multi-line text: the item info, then the error code and message, then one
            // tab-indented Key/Value line per entry when ErrorDetails is non-empty.
            StringBuilder errorMessage = new StringBuilder(itemInfo + ". Got a error response, here is the detail.");
            errorMessage.Append("\r\nResponse Error Code: " + response.ErrorCode);
            errorMessage.Append(", Error message: " + response.ErrorMessage);

            // Failure Information Collection.
            if (response.ErrorDetails != null && response.ErrorDetails.Count > 0)
            {
                errorMessage.Append("\r\n");
                // Iterate over the dictionary.
                foreach (KeyValuePair<string, string> kvp in response.ErrorDetails)
                {
                    errorMessage.Append("\tKey: " + kvp.Key + ", Value: " + kvp.Value + "\r\n");
                }
            }

            return errorMessage.ToString();
        }
    }
}
