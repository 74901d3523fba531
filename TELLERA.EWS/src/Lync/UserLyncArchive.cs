using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components;
using TELLERA.Components.PerformanceCounters;
using log4net;
using TELLERA.EWS.Common;

namespace TELLERA.EWS.Lync
{

    /// <summary>
    /// To export the Lync archive for a single user, call ExportUserLyncArchive.
    /// </summary>
    public class UserLyncArchive
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(UserLyncArchive));
        private const ushort MAX_NUM_BIND_TO_ITEMS_ATTEMPTS = 3;
        /// <summary>
        /// This counts passes after the first one, so each page gets at most three passes in total.
        /// </summary>
        private const ushort MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS = 2; // reprocess the failed items
        private const string EmlFileExtension = ".eml";
        private const string TempFileExtension = ".temp";
        private const string EmlConferenceSuffixFilename = "_conf";
        private const string EmlP2PSuffixFilename = "_p2p";

        /// <summary>
        /// MimeContent is what gets written to disk, and ToRecipients is needed to choose the file
        /// name suffix.
        /// </summary>
        private PropertySet _propSet;


        /// <summary>
        /// Constructor
        /// </summary>
        public UserLyncArchive()
        {
            // calls other instance initialization routine
            SetBindToItemsProps();
        }


        /// <summary>
        /// Gets up to pageSize number of Lync message ItemIds, and puts each of them to disk.
        /// 
        /// Fetch flow:
        /// 1. Create filter
        /// 2. Do the ExchangeService.FindItems call w/ pageSize and offset. FindItems is more efficient than the deprecared FindByConversation
        /// 3. Parse the results and store all Lync message ItemIds into a List (conversationIds)
        /// 4. Do another ExchangeService.BindToItems call using conversationIds to get the complete Lync message
        /// 5. Save each Lync Message to a file then remove it from memory
        /// 6. Output all Lync message files to disk
        /// </summary>
        public void ExportUserLyncArchive(
            ExchangeService service,
            CancellationToken ct,
            int pageSize,
            DateTime startDate,
            DateTime endDate,
            string destinationFolder,
            out int numOfExportedMessages,
            out Dictionary<string, string> failedMessages,
            string userPrimaryEmailAddress = "[Not available]"
        )
        {
            // The out parameters are set before any call that can throw or return, so every exit
            // path leaves them assigned.
            numOfExportedMessages = 0;
            failedMessages = new Dictionary<string, string>();

            string fetchLogPrefix = "For user: " + userPrimaryEmailAddress +
                                 " with start date: " + startDate.ToString(CultureInfo.InvariantCulture) +
                                 ", end date: " + endDate.ToString(CultureInfo.InvariantCulture) +
                                 ", PageSize: " + pageSize;


            SearchFilter searchFilter = CreateLyncSearchFilter(startDate, endDate);

            // page through Exchange items by using a loop, increasing item offset per page
            bool keepPaging = true;
            int pageOffset = 0;
            while (keepPaging)
            {
                // Cancellation is checked only between pages, so a page already being written
                // finishes first.
                ct.ThrowIfCancellationRequested();
                /////////////////////////////
                // FIND Lync ITEMS (FINDITEM)
                /////////////////////////////

                logger.Info(fetchLogPrefix + ", going to find items. Offset: " + pageOffset);
                ItemView itemView = ItemViewUtil.CreateItemViewForLyncArchive(pageSize, pageOffset, ItemTraversal.Shallow);

                FindItemsResults<Item> findResults = service.FindItems(WellKnownFolderName.Conversations, searchFilter, itemView);
                // Only the ids are kept from FindItems, because it does not return MIME content.
                // The full items are fetched later by binding.
                List<ItemId> itemIds = findResults.Select(r => r.Id).ToList();

                // An empty page ends the export at once. The counts gathered on earlier pages stay
                // in the out parameters.
                if (!itemIds.Any())
                {
                    logger.Info(fetchLogPrefix + ", there is no item to export. Offset: " + pageOffset);
                    return;
                }

                logger.Info(fetchLogPrefix + ", found " + itemIds.Count + " item(s). Offset: " + pageOffset);

                /////////////////////////////////////////
                // BIND TO Lync CONVERSATION ITEMS
                // SAVE EACH ConvMsg ITEM TO DISK
                /////////////////////////////////////////
                Dictionary<ItemId, string> failedMessageItemIds = DumpLyncMessagesToDisk(service, itemIds.ToList(),
                    destinationFolder, ref numOfExportedMessages, userPrimaryEmailAddress);

                // Only items still failing are retried, up to two extra passes after the first.
                // Items that succeed on a retry are still counted through numOfExportedMessages.
                for (ushort i = 1; failedMessageItemIds.Count > 0 && i <= MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS; i++)
                {
                    logger.Info(fetchLogPrefix + ", there are " + failedMessageItemIds.Count +
                        " failed item(s) after BindToItems call. This is attempt # " + i +
                        " to reprocess the failed items. Max attempt: " + MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS);

                    failedMessageItemIds = DumpLyncMessagesToDisk(service, failedMessageItemIds.Keys.ToList(), 
                        destinationFolder, ref numOfExportedMessages, userPrimaryEmailAddress);
                }

                foreach (var failedMessageItemId in failedMessageItemIds)
                {
                    // Add throws if the same UniqueId was already recorded from an earlier page.
                    failedMessages.Add(failedMessageItemId.Key.UniqueId, failedMessageItemId.Value);
                }

                // The counter grows once per page, by the number of items that still failed after
                // all retry passes.
                LyncArchiveCounters.IncrementMessagesFailedFromExchange(failedMessageItemIds.Count);

                // this is controlled by pageSize and pageOffset
                // If there are more items available than returned in the FindItems call,
                // the MoreAvailable property returns true. In this case, you should 
                // continue by using the FindItems method until the value of MoreAvailable
                // is false.

                // Limitation: MoreAvailable property is set to false when an error occur.
                // This is a known limitation of Microsoft Exchange 2007 that will be fixed 
                // in Exchange 2010.
                // http://msdn.microsoft.com/en-us/library/microsoft.exchange.webservices.data.findconversationresults.moreavailable(v=exchg.80).aspx

                // http://msdn.microsoft.com/en-us/library/microsoft.exchange.webservices.data.findconversationresults.totalcount(v=exchg.80).aspx
                // "To determine whether there are more conversations in the mailbox, 
                //  use the MoreAvailable property in the FindConversationResults class."
                if (!findResults.MoreAvailable)
                {
                    logger.Info(fetchLogPrefix + ", no more items available, discontinue paging. Last Offset: " +
                        pageOffset);
                    keepPaging = false;
                }

                if (keepPaging)
                {
                    // The offset moves by pageSize, not by the number of items returned. For
                    // example, with pageSize 100 the offsets are 0, 100, 200.
                    pageOffset += pageSize;
                    logger.Info(fetchLogPrefix + ", there are more items to page. Offset: " + pageOffset);
                }
            } // end while
            return;
        }


        /// <summary>
        /// Build the searchFilter
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <returns>The search filter</returns>
        private SearchFilter CreateLyncSearchFilter(DateTime startDate, DateTime endDate)
        {
            SearchFilter searchFilterWithDateRestriction = SearchFilterUtil.CreateSearchFilterWithDateRestriction(ItemSchema.DateTimeReceived,startDate, endDate);

            // create the easy filter here, any other filters must be called in an override call if subclassed
            var filters = new List<SearchFilter> 
            { 
                new SearchFilter.IsEqualTo(ItemSchema.ItemClass, "IPM.Note.Microsoft.Conversation.Archive"), 
                searchFilterWithDateRestriction 
            };

            // Both conditions must hold: the conversation archive item class and the received-date
            // range.
            return new SearchFilter.SearchFilterCollection(LogicalOperator.And, filters.ToArray());
        }


        /// <summary>
        /// For each ItemId in itemIds, retrieve the full populated Lync Message (as specified in
        /// _propSet) from Exchange and save it to the disk.
        /// </summary>
        /// <param name="service">Exchange service</param>
        /// <param name="itemIds">A list of ItemId to be retrieved from Exchange</param>
        /// <param name="destinationFolderPath">A root destinationFolder</param>
        /// <param name="userPrimaryEmailAddress">User's primary email address</param>
        /// <returns>List of failed message item Id and error text</returns>
        private Dictionary<ItemId, string> DumpLyncMessagesToDisk(ExchangeService service, List<ItemId> itemIds, string destinationFolderPath, ref int numOfExportedMessages, string userPrimaryEmailAddress = "[not available]")
        {
            string logPrefix = "For user: " + userPrimaryEmailAddress;

            logger.Debug(String.Format(logPrefix + ", going to retrieve {0} item(s) by ItemId.", itemIds.Count));

            // bind to each conversationId and retrieve items
            ServiceResponseCollection<GetItemResponse> rspColl = EWSWrapper.BindToItemsWithRetry(service, itemIds, _propSet, MAX_NUM_BIND_TO_ITEMS_ATTEMPTS, logPrefix);

            logger.Debug(logPrefix + ", finished binding to items.");

            int itemIndex = 0;
            Dictionary<ItemId, string> failedMsgs = new Dictionary<ItemId, string>();

            foreach (GetItemResponse msg in rspColl)
            {
                if (msg.Result == ServiceResult.Success)
                {
                    // A response can report success and still carry no Item. That case is recorded
                    // as a failure against the requested id.
                    if (msg.Item != null && msg.Item.Id != null)
                    {
                        // save message to disk using a generated filename
                        string destinationFilenameFullPath = GenerateLyncMessageFilename(msg.Item, destinationFolderPath);
                        //Save temp file, so it doesnt get picked up by associate process till it's moved
                        string tempFile = destinationFilenameFullPath + TempFileExtension;

                        // Writing under the .temp name first means nothing with the .eml name
                        // exists until the content is complete.
                        DumpMIMEHelper.DumpMIME(msg.Item, tempFile, userPrimaryEmailAddress);

                        //move temp file to .eml when it finish writing, this prevents files being picked up that havent finished writting.
                        File.Move(tempFile, destinationFilenameFullPath);
                        LyncArchiveCounters.IncrementMessagesExportedFromExchange();
                        numOfExportedMessages++;
                    }
                    else
                    {
                        // Responses come back in the same order as the requested ids, so the
                        // position of a response picks out its ItemId. A response with no matching
                        // position is logged but not recorded as failed.
                        ItemId failedMessageItemId = itemIndex < itemIds.Count ? itemIds.ToList()[itemIndex] : null;
                        string errorText = logPrefix + ", Item in the GetItemResponse is null, thus not allowing us to process the item. Requested ItemId: " +
                            (failedMessageItemId != null ? failedMessageItemId.UniqueId : String.Empty);
                        logger.Error(errorText);

                        if (failedMessageItemId != null)
                        {
                            failedMsgs.Add(failedMessageItemId, DumpMIMEHelper.GetErrorResponseText(msg, errorText));
                        }
                    }
                }
                else
                {
                    // There has been a trend with some problematic users with e14 that there is bogus/junk/fake/non-existent entries 
                    // in their conversation archive folder, specifically that
                    //      - msg.Result != ServiceResult.Success
                    //      - msg.ConversationNodes != null
                    //      - msg.Item == null
                    ItemId failedMessageItemId = null;
                    if (msg.Item != null && msg.Item.Id != null)
                    {
                        failedMessageItemId = msg.Item.Id;
                    }
                    else
                    {
                        // Prefer the id the server returned. Otherwise fall back to the requested
                        // id at the same position, as in the success branch.
                        failedMessageItemId = itemIndex < itemIds.Count ? itemIds[itemIndex] : null;
                    }

                    // log it
                    {
                        var errorTextPrefix = logPrefix + ", item id: " +
                            (failedMessageItemId != null ? failedMessageItemId.UniqueId : String.Empty);
                        var errorText = DumpMIMEHelper.GetErrorResponseText(msg, errorTextPrefix);
                        if (failedMessageItemId != null)
                        {
                            failedMsgs.Add(failedMessageItemId, errorText);
                        }
                        logger.Error(errorText);
                    }
                }

                itemIndex++;
            }

            logger.Debug(logPrefix + ", finished retrieving messages.");
            return failedMsgs;
        }

        /// <summary>
        /// Generates the filename for Lync Message based on the various attributes
        /// </summary>
        /// <param name="item">IM Message</param>
        /// <param name="destinationFolderPath">Output destination folder</param>
        /// <returns>The filename to use for the Lync Message</returns>
        private string GenerateLyncMessageFilename(Item item, string destinationFolderPath)
        {
            // This cast depends on ToRecipients being loaded in _propSet. Without it, reading the
            // property throws.
            EmailAddressCollection toRecipients = (EmailAddressCollection)item[EmailMessageSchema.ToRecipients];
            // More than two recipients marks a conference, and two or fewer marks a point-to-point
            // chat. For example, three recipients give "<folder>\<guid>_conf.eml".
            string suffix = toRecipients.Count > 2 ? EmlConferenceSuffixFilename : EmlP2PSuffixFilename;
            return string.Format(CultureInfo.CurrentCulture, "{0}\\{1}{2}", destinationFolderPath, FileHelper.SanitizeFileName(Guid.NewGuid().ToString()) + suffix, EmlFileExtension);
        }

        /// <summary>
        /// Sets the property set used when binding to items
        /// </summary>
        private void SetBindToItemsProps()
        {
            // property/prop set contains property definitions to be loaded (see IM EWS Guide)
            _propSet = new PropertySet(BasePropertySet.IdOnly)
            {
                ItemSchema.MimeContent,
                ItemSchema.Subject,
                EmailMessageSchema.ToRecipients
            };
        }
    }
}
