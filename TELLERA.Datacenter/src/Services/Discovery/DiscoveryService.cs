using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using TELLERA.Datacenter.Services.Authentication;

namespace TELLERA.Datacenter.Services.Discovery
{
    /// <summary>
    ///     Implements the communication with the Discovery Service in the datacenter.
    ///     Source of truth, for discovering API endpoints.
    /// </summary>
    /// <seealso cref="TELLERA.Datacenter.Services.Discovery.IDiscoveryService" />
    public class DiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// Filled with client name, client version and customer id, in that order, by Initialize;
        /// e.g. "TELLERAClient", "1.0.0", 42 gives "servicediscovery/apis/TELLERAClient/1.0.0/42".
        /// </summary>
        private const string _discoveryAllApisRestResource = @"servicediscovery/apis/{0}/{1}/{2}";
        //Authentication service is an API like every other Discovery Service API. Hence using an authtype API in Discovery Service,
        //indepedent of the _discoveryAllApisRestResource
        private const string DiscoveryAuthenticationTypeRestResource = @"servicediscovery/apis/authtype";
        private const string HTTP_HEADER_AUTHORIZATION = "Authorization";
        private readonly ILog _logger = LogManager.GetLogger(typeof(DiscoveryService));

        /// <summary>
        /// Initialize always sets this back to null, so the first lookup in GetTELLERAServiceEntry
        /// fetches the entries from the datacenter.
        /// </summary>
        private List<ServiceEntry> _datacenterServiceEntries = new List<ServiceEntry>();

        public DiscoveryService(string discoveryServiceUrl, string clientRegistration, int customerId,
            string clientVersion, string clientName = "TELLERAClient")
        {
            // Validation and all derived fields live in Initialize so every constructor shares
            // them.
            Initialize(discoveryServiceUrl, clientRegistration, customerId, clientVersion, clientName);
        }

        public DiscoveryService(Uri discoveryServiceUri, string clientRegistration, int customerId,
            string clientVersion, string clientName = "TELLERAClient") :
            this(discoveryServiceUri.ToString(), clientRegistration, customerId, clientVersion, clientName)
        {
        }

        public DiscoveryService(DiscoveryParameters parameters)
        {
            // The values are passed through unchanged; Initialize applies the same checks and
            // defaults as the other constructors.
            Initialize(parameters.DiscoveryServiceUrl, parameters.RegistrationKey,
                parameters.CustomerId, parameters.Version, parameters.Name);
        }

        /// <summary>
        ///     Gathers the discovery service entries for the TELLERA client, as indicated by its clientName, clientVersion and the
        ///     customerId.
        ///     Result is cached, to avoid unnecessary remote calls, as the response is not changing.
        /// </summary>
        public List<ServiceEntry> DatacenterServiceEntries
        {
            get { return _datacenterServiceEntries; }
            private set { _datacenterServiceEntries = value; }
        }

        /// <summary>
        ///     Gets the discovery service URL on the datacenter.
        /// </summary>
        public string DiscoveryServiceUrl { get; set; }

        /// <summary>
        ///     Gets the name of the client, e.g.: TELLERAClient.
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        ///     Gets the version of the client. 1.0.0.
        /// </summary>
        public string ClientVersion { get; private set; }

        /// <summary>
        ///     Gets the customer identifier that is known as siteid in TELLERA. A customer or a site has their own Data Model in
        ///     datacenter.
        /// </summary>
        public int CustomerId { get; private set; }

        /// <summary>
        ///     Gets the rest resource suffix to get for the service entries.
        /// </summary>
        public string DiscoveryAllApisRestResource { get; private set; }

        /// <summary>
        ///     Gets the client registration for TELLERA for the current site.
        /// </summary>
        public string ClientRegistration { get; private set; }

        /// <summary>
        ///     Gets the TELLERA main service entry.
        /// </summary>
        /// <returns></returns>
        public ServiceEntry GetTELLERAMainServiceEntry()
        {
            return GetTELLERAServiceEntry(ServiceEntryName.TELLERA);
        }

        /// <summary>
        ///     Gets the folder synchronisation REST API service entry.
        /// </summary>
        /// <returns></returns>
        public ServiceEntry GetFolderSyncRestServiceEntry()
        {
            return GetTELLERAServiceEntry(ServiceEntryName.FolderSyncRESTApi);
        }

        /// <summary>
        ///     Gets the instant message REST API service entry from the datacenter.
        /// </summary>
        /// <returns></returns>
        public ServiceEntry GetInstantMessageRestServiceEntry()
        {
            return GetTELLERAServiceEntry(ServiceEntryName.InstantMessageRESTApi);
        }

        /// <summary>
        /// Gets the authentication service.
        /// </summary>
        /// <returns></returns>
        public IAuthenticationTypeService GetAuthenticationService()
        {
            // If discovery fails, this gets the fallback entry built from the discovery URL, so an
            // authentication service is still returned.
            ServiceEntry authTypeSvcEntry = GetAuthenticationTypeServiceEntry();
            return new AuthenticationTypeService(authTypeSvcEntry.Href);
        }

        /// <summary>
        /// Gets the authentication type service entry from the Discovery Service.
        /// </summary>
        /// <returns></returns>
        public ServiceEntry GetAuthenticationTypeServiceEntry()
        {
            // Any WebException, whether thrown here for a non-OK status or unparsable body or
            // raised by the client, is caught below and replaced by a fallback entry.
            try
            {
                IRestClient restClient = CreateRestClient();
                // No Authorization header is added here, unlike the all-APIs request.
                var authTypeRequest = new RestRequest(DiscoveryAuthenticationTypeRestResource, Method.GET);
                IRestResponse authTypeResponse = restClient.Execute(authTypeRequest);
                string url = "Discovery service authentication type Url: " + DiscoveryServiceUrl +
                             "/" + DiscoveryAuthenticationTypeRestResource;
                string msg = url + ". Status code: " + authTypeResponse.StatusCode + ", response body: " +
                             authTypeResponse.Content;
                if (authTypeResponse.StatusCode == HttpStatusCode.OK)
                {
                    _logger.Info("Successfully received Authentication type service entry data from the datacenter. " +
                                 msg);
                }
                else
                {
                    if (authTypeResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        _logger.Error(
                            "Received 404 (NotFound) Http error code from datacenter. Please make sure that the datacenter's Discovery Authentication Type service is up and running at: " +
                            url);
                    }
                    throw new WebException(
                        "Unable to get authentication type service entry from the datacenter's Discovery service. " +
                        msg);
                }

                // A body that is not JSON throws JsonReaderException, which is not a WebException
                // and so skips the fallback below.
                var serviceEntryWrapper = JsonConvert.DeserializeObject<ServiceEntryWrapper>(authTypeResponse.Content);

                if (serviceEntryWrapper == null || serviceEntryWrapper.ServiceEntry == null)
                {
                    throw new WebException(
                        "Unable to parse the service entry response from the datacenter's Discovery service. Response body: " +
                        authTypeResponse.Content);
                }

                _logger.Info("Found Authentication type service entry from the datacenter's Discovery service.");
                return serviceEntryWrapper.ServiceEntry;
            }
            catch (WebException e)
            {
                _logger.Warn("Using hardcoded authencation type suffix, as backend gave us an error (EMSDEV-16472).", e);
                // The fallback href is the discovery URL plus "/wfe/authtype"; Id -1 marks an
                // entry that did not come from the server.
                var myUri = new Uri(DiscoveryServiceUrl + "/wfe/authtype");
                var serviceEntry = new ServiceEntry();
                serviceEntry.Name = ServiceEntryName.AuthenticationTypeApi.Value;
                serviceEntry.Id = -1;
                serviceEntry.Href = myUri.ToString();
                return serviceEntry;
            }
        }

        /// <summary>
        ///     Gets specific TELLERA service entry for the specific client version, as defined by the uer
        ///     at the initialization.
        /// </summary>
        /// <param name="serviceEntryName">Name of the service entry.</param>
        /// <returns></returns>
        private ServiceEntry GetTELLERAServiceEntry(ServiceEntryName serviceEntryName)
        {
            // Null means not fetched yet; once fetched the list is reused for every later lookup
            // without another remote call.
            if (DatacenterServiceEntries == null)
            {
                DatacenterServiceEntries = GetTELLERADatacenterServiceEntries();
            }

            foreach (ServiceEntry serviceEntry in DatacenterServiceEntries)
            {
                // Names are trimmed and matched ignoring case, and the first match wins if names
                // are duplicated. An entry whose Name is null makes Trim throw.
                if (serviceEntry.Name.Trim().Equals(serviceEntryName.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return serviceEntry;
                }
            }

            // Callers get null, not an exception, when the datacenter has no entry with this name.
            return null;
        }

        /// <summary>
        ///     Gets all TELLERA service entries from the datacenter for the specific client version, as defined by the uer
        ///     at the initialization.
        ///     Data come as "servicediscovery/apis/{clientName}/{clientVersion}/{siteId}" response from datacenter.
        /// </summary>
        /// <returns></returns>
        private List<ServiceEntry> GetTELLERADatacenterServiceEntries()
        {
            string eventInfo = "For CustomerId: " + CustomerId + ", client name: " + ClientName + ", client version: " +
                               ClientVersion;
            IRestClient restClient = CreateRestClient();
            var request = new RestRequest(DiscoveryAllApisRestResource, Method.GET);
            // The client registration is sent as the Authorization header value; it is an empty
            // string when none was given.
            request.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);
            IRestResponse response = restClient.Execute(request);
            string url = "Discovery service Url: " + DiscoveryServiceUrl + "/" + DiscoveryAllApisRestResource;
            string msg = url + ". Status code: " + response.StatusCode + ", response body: " + response.Content;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _logger.Info(eventInfo + ", successfully received service entries data from the datacenter. " +
                             msg);
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    _logger.Error(
                        eventInfo +
                        ", received 404 (NotFound) Http error code from datacenter. Please make sure that the datacenter's Discovery service is up and running at: " +
                        url);
                }
                throw new WebException(eventInfo +
                                       ", unable to get all service entries from the datacenter's Discovery service. " +
                                       msg);
            }

            // FromJson returns null only when the inner list is missing; a missing outer object
            // throws NullReferenceException instead.
            List<ServiceEntry> serviceEntries = DiscoveryServiceAllApisResponse.FromJson(response.Content);
            if (serviceEntries == null)
            {
                throw new WebException(eventInfo +
                                       ", unable to parse the service entries response from the datacenter's Discovery service. Response body: " +
                                       response.Content);
            }
            _logger.Info("Found " + serviceEntries.Count + " service entries from the datacenter's Discovery service.");
            return serviceEntries;
        }

        /// <summary>
        ///     Initializes the discovery services with the provided server url, customer registration registration key, client
        ///     version and the client name.
        /// </summary>
        /// <param name="discoveryServiceUrl">The discovery service url.</param>
        /// <param name="clientRegistration">The Discovery Service Registration Key.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="clientVersion">The client version.</param>
        /// <param name="clientName">The Client name.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     discoveryServiceUrl
        ///     or
        ///     clientName
        /// </exception>
        private void Initialize(string discoveryServiceUrl, string clientRegistration, int? customerId,
            string clientVersion, string clientName = "TELLERAClient")
        {
            if (string.IsNullOrEmpty(discoveryServiceUrl))
            {
                throw new ArgumentNullException("discoveryServiceUrl", "discoveryServiceUrl is null or empty");
            }
            // Trimmed before use because it becomes the base URL of every RestClient and is part
            // of logged URLs.
            DiscoveryServiceUrl = discoveryServiceUrl.Trim();

            if (string.IsNullOrEmpty(clientRegistration))
            {
                ClientRegistration = string.Empty;
            }
            else
            {
                ClientRegistration = clientRegistration;
            }

            // An empty version falls back to the file version of this assembly, so the request
            // path always has a version segment.
            if (string.IsNullOrEmpty(clientVersion))
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);
                ClientVersion = fileVersion.FileVersion;
            }
            else
            {
                ClientVersion = clientVersion;
            }

            if (string.IsNullOrEmpty(clientName))
            {
                throw new ArgumentNullException("clientName", "clientName is null or empty");
            }

            // The parameter is nullable, but every constructor passes an int, so the -1 branch is
            // only reached if a caller passes null here directly.
            if (customerId.HasValue)
            {
                CustomerId = customerId.Value;
            }
            else
            {
                CustomerId = -1;
            }
            ClientName = clientName;
            // Built once here, so changing ClientName later through its public setter does not
            // change the request path.
            DiscoveryAllApisRestResource = string.Format(_discoveryAllApisRestResource, ClientName, ClientVersion,
                CustomerId);

            // Must come last: it throws away any cached entries, so the next lookup queries again
            // with the new settings.
            DatacenterServiceEntries = null;
        }

        /// <summary>
        ///     Creates a restclient object, used for testing. External systems can call this virtual method
        /// </summary>
        /// <returns></returns>
        protected virtual IRestClient CreateRestClient()
        {
            // Each call creates a new client on the current DiscoveryServiceUrl; subclasses can
            // override this to return a stub.
            return new RestClient(DiscoveryServiceUrl);
        }
    }

    /// <summary>
    ///     Class for discovery ServiceEntry, the response in (de)serialized form. It's just a wrapper
    /// </summary>
    public class ServiceEntry
    {
        /// <summary>
        ///     Name of the ServiceEntry. Eg.: FolderSyncRESTApi, TELLERA
        /// </summary>
        [JsonProperty("name")]
        public string Name;

        /// <summary>
        ///     Id of the ServiceEntry
        /// </summary>
        [JsonProperty("id")]
        public int Id;

        /// <summary>
        ///     URL of the ServiceEntry. Eg.: wfapi/foldersync
        /// </summary>
        [JsonProperty("href")]
        public string Href;
    }

    /// <summary>
    /// A fixed set of names used as an enum with string values; the private constructor keeps new
    /// values from being created outside this class.
    /// </summary>
    public sealed class ServiceEntryName
    {
        public static readonly ServiceEntryName TELLERA = new ServiceEntryName("TELLERA");
        public static readonly ServiceEntryName FolderSyncRESTApi = new ServiceEntryName("FolderSyncRESTApi");
        public static readonly ServiceEntryName InstantMessageRESTApi = new ServiceEntryName("InstantMessageRESTApi");
        /// <summary>
        /// The wire name "AuthTypeApi" differs from the member name.
        /// </summary>
        public static readonly ServiceEntryName AuthenticationTypeApi = new ServiceEntryName("AuthTypeApi");

        private ServiceEntryName(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    ///     Class for discovery All Apis Response, the response in (de)serialized form. It's just a wrapper
    /// </summary>
    public class ServiceEntryListWrapper
    {
        [JsonProperty("ServiceEntry")]
        public List<ServiceEntry> ServiceEntries { get; set; }
    }

    /// <summary>
    ///     Class for discovery ServiceEntryWrapper, the response in (de)serialized form. It's just a wrapper
    /// </summary>
    public class ServiceEntryWrapper
    {
        [JsonProperty("ServiceEntry")]
        public ServiceEntry ServiceEntry { get; set; }
    }

    /// <summary>
    ///     Class for discovery Discovery AllAPIs Response, the response in (de)serialized form. It's just a wrapper
    /// </summary>
    public class DiscoveryServiceAllApisResponse
    {
        /// <summary>
        /// Expected JSON shape: {"ServiceEntryList":{"ServiceEntry":[...]}}.
        /// </summary>
        [JsonProperty("ServiceEntryList")]
        public ServiceEntryListWrapper ServiceEntryList { get; set; }

        public static List<ServiceEntry> FromJson(string jsonResponse)
        {
            var obj = (DiscoveryServiceAllApisResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(DiscoveryServiceAllApisResponse));
            // Throws NullReferenceException if the body is empty, "null", or lacks
            // ServiceEntryList.
            return obj.ServiceEntryList.ServiceEntries;
        }
    }
}
