/*
 * Asks a datacenter endpoint how a user must authenticate. It posts the user's email as JSON to a
 * URL, taken from a discovery service entry when one is set and otherwise from the constructor. It
 * requires HTTP 200, deserializes the body into an AuthTypeResult and attaches the response's
 * WWW-Authenticate header. Assigning that header makes AuthTypeResult work out
 * UserAuthenticationType itself, so the header, not the body, decides between Basic, SSO_SAML and
 * Unknown. The caller's IRestClient is reused, and its BaseUrl is overwritten on each call.
 */
using System;
using System.Net;
using System.Collections.Generic;
using TELLERA.Datacenter.Services.Discovery;
using RestSharp;
using log4net;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.Authentication
{
    public class AuthenticationTypeService : IAuthenticationTypeService
    {
        /// <summary>
        /// Per-class log4net logger; a successful call is logged at Info and a 404 at Error.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(typeof(AuthenticationTypeService));
        /// <summary>
        /// Compared against each response header name, ignoring case, in GetWWWAuthenticateHeader.
        /// </summary>
        private const string HTTP_HEADER_WWW_Authenticate = "WWW-Authenticate";
        /// <summary>
        /// Used as the name of the body parameter, which RestSharp takes as the request's content
        /// type.
        /// </summary>
        private const string CONTENT_TYPE_JSON = "application/json";

        public AuthenticationTypeService(string authenticationTypeServiceEntryUrl)
        {
            // Rejects null and "", but accepts a whitespace-only URL here;
            // GetAuthenticationType(client, email) later refuses such a URL.
            if (string.IsNullOrEmpty(authenticationTypeServiceEntryUrl))
            {
                throw new ArgumentNullException("authenticationTypeServiceEntryUrl is null or empty", "authenticationTypeServiceEntryUrl");
            }
            AuthenticationTypeServiceEntryUrl = authenticationTypeServiceEntryUrl;
        }

        public AuthenticationTypeService(Uri authenticationTypeServiceEntryUrl): this(authenticationTypeServiceEntryUrl.ToString()){}

        public string AuthenticationTypeServiceEntryUrl { get; private set; }

        public IDiscoveryService DiscoveryService { get; private set; }

        /// <summary>
        /// Chooses the target URL: a non-null DiscoveryService wins and its entry's Href is used,
        /// otherwise the constructor URL; if neither is usable an ApplicationException is thrown.
        /// The client and email are checked in the overload it delegates to.
        /// </summary>
        public AuthTypeResult GetAuthenticationType(IRestClient client, string userEmailAddress)
        {
            if (DiscoveryService != null)
            {
                var serviceEntry = DiscoveryService.GetAuthenticationTypeServiceEntry();
                // A discovery service that returns no entry is a hard error here; the constructor
                // URL is not tried.
                if (serviceEntry == null)
                {
                    var errorMsg = "The Authentication type service entry is null";
                    _logger.Error(errorMsg);
                    throw new ApplicationException(errorMsg);
                }
                else
                {
                    return GetAuthenticationType(serviceEntry.Href, client, userEmailAddress);
                }
            }
            else if (!string.IsNullOrWhiteSpace(AuthenticationTypeServiceEntryUrl))
            {
                return GetAuthenticationType(AuthenticationTypeServiceEntryUrl, client, userEmailAddress);
            }
            else
            {
                throw new ApplicationException("AuthenticationTypeServiceEntryUrl and DiscoveryService are both null or empty");
            }
        }

        /// <summary>
        /// Sends one POST and turns the reply into an AuthTypeResult. A null client or empty email
        /// throws ArgumentNullException before any network call, a malformed URL throws
        /// UriFormatException from the Uri constructor, and any status other than 200 throws
        /// WebException, including other 2xx codes.
        /// </summary>
        public AuthTypeResult GetAuthenticationType(string authenticationTypeServiceEntryUrl, IRestClient client, string userEmailAddress)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client", "IRestClient is null");
            }

            if (string.IsNullOrEmpty(userEmailAddress))
            {
                throw new ArgumentNullException("userEmailAddress is null or empty", "userEmailAddress");
            }

            // Replaces the client's BaseUrl, so a client shared with other code still points here
            // afterwards. The request has no resource path, so the POST goes to this URL itself.
            client.BaseUrl = new Uri(authenticationTypeServiceEntryUrl);

            var request = new RestRequest(Method.POST) { RequestFormat = DataFormat.Json };

            var authTypeRequestRoot = new AuthTypeRequest { User = userEmailAddress };
            var contentJson = authTypeRequestRoot.ToJsonString();
            request.AddParameter(CONTENT_TYPE_JSON, contentJson, ParameterType.RequestBody);
            
            // Execute request
            IRestResponse response = client.Execute(request);
            var statusCodeReturned = response.StatusCode;
            // The status and raw body are appended to the log lines and exception messages below
            // to aid diagnosis.
            string exceptionMsgPostfix = "Url: " + AuthenticationTypeServiceEntryUrl + ". Status code: " + response.StatusCode + ", response body: " + response.Content;
            if (statusCodeReturned == HttpStatusCode.OK)
            {
                _logger.Info("For user: " + userEmailAddress + ", successfully received authentication type from the datacenter. " + exceptionMsgPostfix);
            }
            else
            {
                // Only a 404 gets an Error log entry; every non-200 status, 404 included, ends in
                // the WebException.
                if (statusCodeReturned == HttpStatusCode.NotFound)
                {
                    _logger.Error("For user: " + userEmailAddress + ", received 404 (NotFound) Http error code from datacenter. " + exceptionMsgPostfix);
                }
                throw new WebException("For user: " + userEmailAddress + ", unable to get authentication type from the datacenter. " + exceptionMsgPostfix);
            }
            
            // We successfully recevied response from the datacenter and go it.
            // Deserialize response body to get AuthTypeResult
            var authTypeResult = AuthTypeResultResponse.FromJson(response.Content);
            // Retrieve ‘WWW-Authenticate’ HTTP header token from the response and set it to AuthTypeResult.WWWAuthenticateHeader
            authTypeResult.WWWAuthenticateHeader = GetWWWAuthenticateHeader(response.Headers);
            // UserAuthType was recomputed when WWWAuthenticateHeader was set just above, so any
            // UserAuthType from the JSON body has been replaced; a missing header yields Unknown.
            return authTypeResult;
        }

        public AuthTypeResult GetAuthenticationType(Uri authenticationTypeServiceEntryUrl, IRestClient client, string userEmailAddress)
        {
            return GetAuthenticationType(authenticationTypeServiceEntryUrl.ToString(), client, userEmailAddress);
        }

        /// <summary>
        /// Returns the value of the first header whose name matches WWW-Authenticate ignoring case.
        /// If no header matches it returns an empty string, which AuthTypeResult maps to Unknown.
        /// </summary>
        private string GetWWWAuthenticateHeader(IList<Parameter> headers)
        {
            foreach(var header in headers) 
            {
                if (header.Name.ToLower().Equals(HTTP_HEADER_WWW_Authenticate.ToLower()))
                {
                    return header.Value.ToString();
                }
            }
            return string.Empty;
        }
    }

    // This class will be sent to GetAuthenticationTypeService via Rest API
    public class AuthTypeRequest
    {
        /// <summary>
        /// Serialized under the JSON name "user" instead of the field name User.
        /// </summary>
        [JsonProperty("user")]
        public string User;

        /// <summary>
        /// Private wrapper; Json.NET serializes public fields by name, so its one field,
        /// AuthTypeRequest, becomes the outer JSON key.
        /// </summary>
        private class AuthTypeRequestRootObject
        {
            public AuthTypeRequest AuthTypeRequest;
        }

        public string ToJsonString()
        {
            var authTypeRequestRoot = new AuthTypeRequestRootObject { AuthTypeRequest = this };
            return JsonConvert.SerializeObject(authTypeRequestRoot);
        }
    }

    // This class will be received from GetAuthenticationTypeService via Rest API
    public class AuthTypeResult
    {
        /// <summary>
        /// Redirect and Location are filled by Json.NET from the body's AuthTypeResult object by
        /// matching names.
        /// </summary>
        public bool Redirect;
        public string Location;
        /// <summary>
        /// Starts empty, so an unassigned header reads as empty and not null.
        /// </summary>
        private string _wwwAuthenticationHeader = string.Empty;
        /// <summary>
        /// A public field, so Json.NET may fill it from the body, but setting WWWAuthenticateHeader
        /// overwrites it.
        /// </summary>
        public UserAuthenticationType UserAuthType;

        // Set 'WWWAuthenticateHeader' property and then set inside property 'UserAuthType'
        public string WWWAuthenticateHeader
        {
            get { return _wwwAuthenticationHeader; }
            set 
            {
                _wwwAuthenticationHeader = value; 
                UserAuthType = GetUserAuthType(_wwwAuthenticationHeader); 
            }
        }

        // Note that the string returned by 'WWW-Authenticate' is case insensitive, so need to ignore case
        private UserAuthenticationType GetUserAuthType(string wwwAuthenticateHeaderValue)
        {
            // Classifies the value after trimming and lowercasing it. A value starting with
            // "basic" is Basic. A value starting with "sso" is SSO_SAML only when the four
            // characters right after its first double quote read "saml". Everything else,
            // including null or empty, is Unknown.
            if (string.IsNullOrEmpty(wwwAuthenticateHeaderValue))
            {
                return UserAuthenticationType.Unknown;
            }

            var wwwAuthenticate = wwwAuthenticateHeaderValue.Trim().ToLower();
            if (wwwAuthenticate.StartsWith("basic"))
            {
                return UserAuthenticationType.Basic;
            }
            else if (wwwAuthenticate.StartsWith("sso"))
            {
                // Example: sso type="saml" has its quote at index 9 and length 15, so 15-9-1 = 5 ≥
                // 4 and Substring(10, 4) gives "saml". Only four characters are compared, so
                // anything starting with saml after the quote matches.
                var postionOfSearchedStr = wwwAuthenticate.IndexOf("\"", StringComparison.CurrentCulture);
                if (postionOfSearchedStr > 0 && wwwAuthenticate.Length - postionOfSearchedStr - 1 >= 4)
                {
                    // Only reached when at least four characters follow the quote.
                    var ssoType = wwwAuthenticate.Substring(postionOfSearchedStr + 1, 4);
                    // The slice is trimmed before the comparison, so a four-character slice that
                    // contains a space can never equal "saml".
                    if (ssoType.Trim().ToLower().Equals("saml"))
                    {
                        return UserAuthenticationType.SSO_SAML;
                    }
                }
            }
            else
            {
                return UserAuthenticationType.Unknown;
            }
            return UserAuthenticationType.Unknown;
        }
    }

    // This class will be received from GetAuthenticationTypeService via Rest API
    public class AuthTypeResultResponse
    {
        [JsonProperty("AuthTypeResult")]
        public AuthTypeResult AuthTypeResult { get; set; }

        /// <summary>
        /// Expects the body to wrap the result as {"AuthTypeResult":{...}} and returns only the
        /// inner object.
        /// </summary>
        public static AuthTypeResult FromJson(string jsonResponse)
        {
            AuthTypeResultResponse authTypeResultResponse;
            authTypeResultResponse = JsonConvert.DeserializeObject(jsonResponse, typeof(AuthTypeResultResponse)) as AuthTypeResultResponse;
            return authTypeResultResponse.AuthTypeResult;
        }
    }
}
