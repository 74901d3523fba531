/*
 * Fetches one customer's instant-message retention period over REST. The constructor checks its
 * inputs and builds the resource path once from the customer id. GetRetentionPolicyDays then sends
 * an authorized GET and turns a 200 response into a number through
 * IMRetentionPolicyResponse.FromJson. Any other status makes it throw.
 */
using System;
using log4net;
using RestSharp;
using System.Net;

namespace TELLERA.Datacenter.Services.InstantMessage
{
    public class InstantMessageService : IInstantMessageService
    {
        private const string HTTP_HEADER_AUTHORIZATION = "Authorization";
        private const string HTTP_HEADER_ACCEPT = "Accept";
        private const string CONTENT_TYPE_JSON = "application/json";

        private const string _retentionPolicyRestResource = "retentionpolicy/{0}";

        private readonly ILog _logger;

        public InstantMessageService(string instantMessageServiceEntryUrl, string clientRegistration, int customerId)
        {
            // An empty URL or registration string is rejected here, so later requests never go out
            // without a base address or Authorization value.
            if (string.IsNullOrEmpty(instantMessageServiceEntryUrl)) throw new ArgumentNullException("instantMessageServiceEntryUrl is null or empty", "instantMessageServiceEntryUrl");
            if (string.IsNullOrEmpty(clientRegistration)) throw new ArgumentNullException("clientRegistration is null or empty", "clientRegistration");

            InstantMessageServiceEntryBaseUrl = instantMessageServiceEntryUrl;
            ClientRegistration = clientRegistration;
            CustomerId = customerId;

            _logger = LogManager.GetLogger(typeof(InstantMessageService));

            // For customer id 42 the path becomes "retentionpolicy/42" and stays fixed for the
            // life of the instance.
            RetentionPolicyRestResource = string.Format(_retentionPolicyRestResource, customerId);
        }

        /// <summary>
        /// The Uri is turned into its string form and checked by the string constructor.
        /// </summary>
        public InstantMessageService(Uri instantMessageServiceEntryUrl, string clientRegistration, int customerId)
            : this(instantMessageServiceEntryUrl.ToString(), clientRegistration, customerId)
        {
        }

        private string InstantMessageServiceEntryBaseUrl { get; set; }

        public string ClientRegistration { get; private set; }
        public int CustomerId { get; private set; }
        public string RetentionPolicyRestResource { get; private set; }

        public int GetRetentionPolicyDays()
        {
            var logMessagePrefix = "For customer id: " + CustomerId;
            // A new client is created on each call, so nothing is kept between calls.
            var client = new RestClient(InstantMessageServiceEntryBaseUrl);
            var request = new RestRequest(RetentionPolicyRestResource, Method.GET);
            // The registration string is sent unchanged as the Authorization header value.
            request.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);
            request.AddHeader(HTTP_HEADER_ACCEPT, CONTENT_TYPE_JSON);
            var response = client.Execute(request);
            // Built before the status check so that the success log and the exception carry the
            // same URL, status and body.
            var fullErrorMessage = "Url: " + InstantMessageServiceEntryBaseUrl + "/" + RetentionPolicyRestResource + ". Status code: " + response.StatusCode + ", response body: " + response.Content;

            // now check the returned data
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _logger.Info(logMessagePrefix + ", successfully received instant message's retention policy from the datacenter. " + fullErrorMessage);
            }
            else
            {
                // check if customer is enabled
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 gets an extra log line about enabling the customer and then falls
                    // through to the same exception as any other failure.
                    _logger.Error(logMessagePrefix + ", received 404 (NotFound) Http error code from datacenter. Please make sure that the customer is enabled for instant messaging.");
                }
                // Any status other than OK throws, including other success codes. A request that
                // got no HTTP response does not report OK either, so it throws here too.
                throw new ApplicationException(logMessagePrefix + ", unable to get instant message's retention policy from the datacenter. " + fullErrorMessage);
            }

            // All is well if we are here
            return IMRetentionPolicyResponse.FromJson(response.Content);
        }
    }
}
