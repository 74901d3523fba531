/*
 * Calls BindToItems with retries. Each call first resets the service timeout to
 * EwsGlobalSettings.TimeOut. Only a server timeout (ErrorTimeoutExpired as the inner exception)
 * leads to another attempt, with the timeout doubled each time. Any other exception is rethrown at
 * once, and after the final attempt the last timeout is logged and rethrown.
 */
using System;
using System.Collections.Generic;

using log4net;

using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public class EWSWrapper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(EWSWrapper));

        public static ServiceResponseCollection<GetItemResponse> BindToItemsWithRetry(ExchangeService service,
            IEnumerable<ItemId> items, PropertySet propSet, ushort maxNumBindToItemsAttempt, string loggingPrefixInfo)
        {
            if (maxNumBindToItemsAttempt <= 0)
            {
                throw new ArgumentException("maxNumBindToItemsAttempt must be larger than 0", "maxNumBindToItemsAttempt");
            }

            ServiceResponseCollection<GetItemResponse> getItemResponse = null;

            // This timeout, and any doubling below, stays on the caller's service object after the
            // method returns.
            service.Timeout = EwsGlobalSettings.TimeOut;

            for (ushort i = 1; i <= maxNumBindToItemsAttempt; ++i)
            {
                try
                {
                    getItemResponse = service.BindToItems(items, propSet);
                    break;
                }
                catch (Exception queryException)
                {
                    if (queryException.InnerException != null && queryException.InnerException is ServiceResponseException)
                    {
                        var innerException = (ServiceResponseException)queryException.InnerException;

                        // Example: with a 100000 ms starting timeout and three attempts, the
                        // retries run at 200000 and 400000 ms. The third timeout doubles it to
                        // 800000, logs, then rethrows.
                        if (innerException.ErrorCode == ServiceError.ErrorTimeoutExpired)
                        {
                            // double the exchange service timeout so when we retry the threshold is larger,
                            // therefore less likely to get the query exception again
                            service.Timeout = service.Timeout * 2;

                            _logger.Error(loggingPrefixInfo + ", received ServiceResponseException ErrorTimeoutExpired."
                                + " Going to retry calling BindToItems with EWS timeout set to : " + service.Timeout
                                + " milliseconds. This is attempt # " + i + " out of " + maxNumBindToItemsAttempt + " attempts");

                            if (i == maxNumBindToItemsAttempt)
                            {
                                _logger.Error(loggingPrefixInfo + ", gave up performing BindToItems call after " + i + " attempts");
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Reached only after a successful call, since every failure path in the loop either
            // retries or rethrows.
            return getItemResponse;
        }
    }
}
