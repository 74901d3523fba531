/*
 * Wraps the datacenter's folder sync REST endpoints for several tasks: listing users enabled for
 * folder sync, fetching file processing states for those users, reading one user's per-folder sync
 * states, and uploading payload files with retries. Each call builds a new RestClient on
 * WebServiceRootUrl with a relative resource and sends the client registration in the
 * Authorization header. The Url properties built in the constructor appear only in log and
 * exception text; requests use the relative resources. GetFolderSyncFileProcessingStates takes a
 * user list of the type GetUsersEnabledForFolderSync returns. Most non-OK responses become
 * ApplicationException, and a 404 is logged first with a hint.
 */
using TELLERA.Datacenter.Services.Discovery;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class FolderSyncWebService : IFolderSyncWebService
    {
        /// <summary>
        /// Joins a root URL and a relative resource with one slash; used for the Url properties
        /// that go into log and exception text.
        /// </summary>
        private const string UrlFormat = @"{0}/{1}";

        private const string FolderSyncUploadRestResource = @"foldersync/services/upload-service/upload";
        private const string FolderSyncUploadFileStateByUserRestResource = @"foldersync/services/files/users";
        /// <summary>
        /// {0} is filled with the client registration, which acts as the zone segment of the path.
        /// </summary>
        private const string FolderSyncListOfUsersRestResource = @"foldersync/services/zones/{0}/users";
        /// <summary>
        /// {0} takes the customer id and {1} the user id.
        /// </summary>
        private const string FolderSyncSyncStatesForUserRestResource = @"foldersync/services/syncState/folders/{0}/{1}";

        private const string HTTP_HEADER_AUTHORIZATION = "Authorization";
        private const string CONTENT_TYPE_JSON = "application/json";

        private const int MILLISECONDS_IN_A_MINUTE = 1000 * 60; // 60000

        private const string ZIP_FILE_EXT = ".zip";
        private readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncWebService));

        /// <summary>
        /// Both the root URL and the registration are required, since the registration goes into
        /// the Authorization header of every request and into the users path.
        /// </summary>
        public FolderSyncWebService(string webServiceRootUrl, string clientRegistration, int customerId)
        {
            if (string.IsNullOrEmpty(webServiceRootUrl))
            {
                throw new ArgumentNullException("webServiceUrl");
            }
            if (string.IsNullOrEmpty(clientRegistration))
            {
                throw new ArgumentNullException("clientRegistration");
            }

            WebServiceRootUrl = webServiceRootUrl;
            ClientRegistration = clientRegistration;
            UrlFolderSyncUploadFile = string.Format(UrlFormat, WebServiceRootUrl, FolderSyncUploadRestResource);
            ListOfUsersRestResource = string.Format(FolderSyncListOfUsersRestResource,
                ClientRegistration);
            UrlListOfFolderSyncEnabledUsers = string.Format(UrlFormat, WebServiceRootUrl,
                ListOfUsersRestResource);
            UrlFolderSyncFileProcessingStates = string.Format(UrlFormat, WebServiceRootUrl,
                FolderSyncUploadFileStateByUserRestResource);

            CustomerId = customerId;
        }

        public FolderSyncWebService(Uri webServiceRootUrl, string clientRegistration, int customerId) : this(
            webServiceRootUrl.ToString(), clientRegistration, customerId)
        {
        }

        public string WebServiceRootUrl { get; private set; }

        public string ClientRegistration { get; private set; }
        public int CustomerId { get; private set; }

        private string ListOfUsersRestResource { get; set; }
        public string UrlListOfFolderSyncEnabledUsers { get; private set; }
        public string UrlFolderSyncFileProcessingStates { get; private set; }
        public string UrlFolderSyncUploadFile { get; private set; }

        /// <summary>
        /// Any failure is rethrown as ApplicationException carrying the response body: a non-OK
        /// response, a parse error or a null list. The body stays empty when the request itself
        /// failed.
        /// </summary>
        public List<TELLERAFolderSyncUser> GetUsersEnabledForFolderSync()
        {
            string responseBody = string.Empty;

            try
            {
                responseBody = GetUsersEnabledForFolderSyncInJson();
                List<TELLERAFolderSyncUser> listUsers = FolderSyncZoneUserListResponse.FromJson(responseBody);
                if (listUsers == null)
                    throw new ApplicationException("List of users is null. Response body: " + responseBody);
                _logger.Info(
                    "Completed serializing JSON response to get list of TELLERA users to perform folder sync against. There are " +
                    listUsers.Count + " user(s)");
                return listUsers;
            }
            catch (Exception ex)
            {
                string msg = "Unable to get the list of users that are enabled for folder sync from Url: " +
                             UrlListOfFolderSyncEnabledUsers + ", client registration: " +
                             ClientRegistration + ". Please check if the response: " + responseBody +
                             " is properly formatted in JSON.";
                throw new ApplicationException(msg, ex);
            }
        }

        public Dictionary<string, TELLERASyncFileState> GetFolderSyncFileProcessingStates(
            List<TELLERAFolderSyncUser> listOfTELLERAFolderSyncUsers)
        {
            // A null user list throws from the loop in GetListofUserIds before any request is
            // sent.
            List<int> userIds = GetListofUserIds(listOfTELLERAFolderSyncUsers);
            var restClient = new RestClient(WebServiceRootUrl);
            // PUT whose JSON body names the customer and its user ids.
            var request = new RestRequest(FolderSyncUploadFileStateByUserRestResource, Method.PUT);
            request.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);

            var fileStateByUserList = new FolderSyncFileStatesByUserList
            {
                CustomerId = CustomerId,
                UserIds = userIds
            };
            string jsonRequest = fileStateByUserList.ToJsonString();
            // With ParameterType.RequestBody, RestSharp sends the value as the raw body and uses
            // the parameter name as its content type.
            request.AddParameter(CONTENT_TYPE_JSON, jsonRequest, ParameterType.RequestBody);

            IRestResponse response = restClient.Execute(request);
            // The response body is logged only at Debug on success but goes into the exception
            // text on failure.
            string msg = "Url: " + UrlFolderSyncFileProcessingStates + ". Status code: " + response.StatusCode;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _logger.Info("Successfully received the file processing state states from the datacenter. " +
                             msg);
                _logger.Debug("Response body: " + response.Content);
            }
            else
            {
                throw new ApplicationException(
                    "Did not receive OK response when requesting the file processing states from the datacenter. " + msg +
                    ", response body: " + response.Content);
            }

            Dictionary<string, TELLERASyncFileState> telleraSyncFileStates =
                FolderSyncFileStatesByUserResponse.FromJson(response.Content);
            if (telleraSyncFileStates == null)
            {
                throw new ApplicationException("Unable to deserialize the file processing states received from " +
                                               msg + ". Response body: " + response.Content);
            }
            return telleraSyncFileStates;
        }

        /// <summary>
        /// foldersInErrorOnly adds resyncOnly=true to the query. Only the first element of the
        /// parsed list is returned, and an empty list throws ArgumentOutOfRangeException from the
        /// index.
        /// </summary>
        public TELLERAFolderSyncStates GetUserFolderSyncStates(int telleraUserId, string primarySmtpEmailAddress,
            bool foldersInErrorOnly = false)
        {
            string eventInfo = "For user: " + primarySmtpEmailAddress;
            var restClient = new RestClient(WebServiceRootUrl);

            string userStatesRest = GetUserFolderSyncStatesRestResource(telleraUserId, foldersInErrorOnly);
            var request = new RestRequest(userStatesRest, Method.GET);

            request.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);
            IRestResponse response = restClient.Execute(request);
            string msg = "Url: " + WebServiceRootUrl + "/" + userStatesRest + ". Status code: " + response.StatusCode +
                         ", response body: " + response.Content;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _logger.Info(eventInfo + ", successfully received user sync states from the datacenter. " +
                             msg);
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    _logger.Error(
                        eventInfo +
                        ", received 404 (NotFound) Http error code from datacenter. Please make sure that the user id is valid or enabled for folder sync");
                }
                throw new ApplicationException(eventInfo + ", unable to get user sync states from the datacenter. " + msg);
            }

            List<TELLERAFolderSyncStates> telleraFolderSyncStates = FolderSyncStateResponseRoot.FromJson(response.Content);
            if (telleraFolderSyncStates == null)
            {
                throw new ApplicationException(eventInfo + ", unable to parse the user sync states response from the datacenter. Response body: " +
                                       response.Content);
            }
            return telleraFolderSyncStates[0];
        }

        /// <summary>
        /// Tries the upload up to maxNumUploadRetry times, sleeping retrySleepInMinute between
        /// failed attempts; with the defaults 3 and 3 that is at most three attempts and two
        /// three-minute sleeps. A limit of zero or one allows a single attempt. Sequence id
        /// rejections and cancellation are rethrown at once without retrying, and after the last
        /// failed attempt its exception is rethrown.
        /// </summary>
        public bool UploadFile(string fileToUpload, CancellationToken ct,
            out TELLERAUploadTokenInfo uploadTokenInfo,
            int maxNumUploadRetry = 3, int retrySleepInMinute = 3, int uploadTimeoutInMinute = 15)
        {
            bool uploaded = false;
            int attemptNum = 1;
            uploadTokenInfo = null;

            // A missing file fails here, before any request and outside the retry loop.
            if (!File.Exists(fileToUpload))
            {
                throw new FileNotFoundException(fileToUpload);
            }

            string fileInfo = "Filename: " + Path.GetFileName(fileToUpload);

            var restClient = new RestClient(WebServiceRootUrl);
            var restRequest = new RestRequest(FolderSyncUploadRestResource, Method.POST);
            restRequest.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);
            // The request is built once and reused for every attempt; the form field name is the
            // file's own name.
            restRequest.AddFile(Path.GetFileName(fileToUpload), fileToUpload);

            while (!uploaded)
            {
                try
                {
                    uploadTokenInfo = null;
                    // Cancellation is checked here and again just before sending;
                    // OperationCanceledException is rethrown untouched by the catch blocks below.
                    ct.ThrowIfCancellationRequested();

                    // RestSharp takes milliseconds, so 15 minutes gives 900000. checked makes any
                    // value above 35791 minutes throw OverflowException, which the generic catch
                    // counts as a failed attempt.
                    restRequest.Timeout = checked(uploadTimeoutInMinute * MILLISECONDS_IN_A_MINUTE);
                    _logger.Info(fileInfo + ", this is attempt # " + attemptNum + " to upload to url " +
                                 UrlFolderSyncUploadFile + " with timeout " + uploadTimeoutInMinute +
                                 " minute(s), max upload retry: " + maxNumUploadRetry);
                    ct.ThrowIfCancellationRequested();
                    IRestResponse response = restClient.Execute(restRequest);
                    string msg = " Status code: " + response.StatusCode + ", response body: " + response.Content;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _logger.Info(fileInfo + ", successfully uploaded the file. Result: " + msg);
                        uploaded = true;
                        List<TELLERAUploadTokenInfo> tokenList = FolderSyncUploadResponse.FromJson(response.Content);
                        if ((tokenList == null) || (tokenList.Count <= 0))
                        {
                            throw new ApplicationException("TokenList is null. Datacenter response to parse: " +
                                                           response.Content);
                        }
                        uploadTokenInfo = tokenList[0];
                    }
                    else
                    {
                        // This text match is how a sequence rejection is told apart from other
                        // failures; it is thrown before the generic exception so that it bypasses
                        // the retry path.
                        if ((response.Content != null) &&
                            response.Content.Contains("rejected due to: sequence id is out of order"))
                        {
                            throw new SequenceIdOutOfOrderException(fileInfo, response.Content);
                        }

                        throw new ApplicationException(fileInfo + ", failed to upload the file. Result: " +
                                                       msg);
                    }
                }
                catch (SequenceIdOutOfOrderException e)
                {
                    // Logged and rethrown unchanged, without touching the attempt count.
                    _logger.Error(e);
                    throw;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.Error(
                        fileInfo + ", unable to upload the file after attempt # : " + attemptNum,
                        ex);
                    // After the third failure with a limit of 3, attemptNum becomes 4 and the
                    // exception is rethrown instead of sleeping.
                    attemptNum++;
                    if (attemptNum > maxNumUploadRetry)
                    {
                        _logger.Error(fileInfo + ", unable to upload the file after maximum attempts: " +
                                      maxNumUploadRetry);
                        throw;
                    }
                    _logger.Debug(fileInfo + ". It is going to sleep for " + retrySleepInMinute + " minute(s)");
                    // t.Wait(ct) throws OperationCanceledException as soon as the token is
                    // cancelled, so a cancel ends the wait without sleeping out the full delay.
                    Task t = Task.Delay(TimeSpan.FromMinutes(retrySleepInMinute));
                    try
                    {
                        t.Wait(ct);
                    }
                    catch (OperationCanceledException)
                    {
                        _logger.Debug(fileInfo +
                                      ", cancellation was requested while sleeping before attempting to the next retry to upload the file");
                        throw;
                    }
                    _logger.Debug(fileInfo + ", woke up from the sleep. Going to upload the file again");
                }
            }
            return uploaded;
        }

        /// <summary>
        /// Returns the raw JSON body of the users list. A non-OK response throws
        /// ApplicationException, and a 404 is logged first as a hint that the zone for this
        /// registration may not exist.
        /// </summary>
        public string GetUsersEnabledForFolderSyncInJson()
        {
            var restClient = new RestClient(WebServiceRootUrl);
            var request = new RestRequest(ListOfUsersRestResource, Method.GET) {RequestFormat = DataFormat.Json};
            request.AddHeader(HTTP_HEADER_AUTHORIZATION, ClientRegistration);
            IRestResponse response = restClient.Execute(request);
            string msg = "Status code: " + response.StatusCode + ", response body: " + response.Content;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _logger.Info("Successfully getting a response from TELLERA datacenter. Url: " +
                             UrlListOfFolderSyncEnabledUsers + ". Status code: " + response.StatusCode);
                _logger.Debug("Response body: " + response.Content);
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    _logger.Error(
                        "Received an HttpStatusCode 404(NotFound), please make sure that the Folder sync zone on the datacenter has been created and configured for this client registration: " +
                        ClientRegistration);
                }
              throw new ApplicationException("Failed to get an OK response from Url: " +
                                               UrlListOfFolderSyncEnabledUsers + ". " + msg);
            }
            return response.Content;
        }


        /// <summary>
        /// Full URL form of the sync states resource, e.g. the root plus
        /// foldersync/services/syncState/folders/42/7, with ?resyncOnly=true appended when
        /// foldersInErrorOnly is set.
        /// </summary>
        public string GetUserFolderSyncStatesUrl(int telleraUserId, bool foldersInErrorOnly = false)
        {
            return string.Format(UrlFormat, WebServiceRootUrl,
                GetUserFolderSyncStatesRestResource(telleraUserId, foldersInErrorOnly));
        }

        private List<int> GetListofUserIds(List<TELLERAFolderSyncUser> telleraUsers)
        {
            var userIds = new List<int>();

            foreach (TELLERAFolderSyncUser user in telleraUsers)
            {
                userIds.Add(user.UserId);
            }

            return userIds;
        }

        /// <summary>
        /// Builds registration_user_sequence.zip; e.g. registration abc, user 7 and sequence 3 give
        /// abc_7_3.zip. A sequence id of zero or less throws ArgumentException.
        /// </summary>
        public string GetFolderSyncPayloadZipFilename(int telleraUserId, int sequenceId)
        {
            if (sequenceId <= 0)
            {
                throw new ArgumentException("sequenceId must be larger than 0. sequenceId: " + sequenceId);
            }

            return ClientRegistration + "_" + telleraUserId + "_" + sequenceId + ZIP_FILE_EXT;
        }

        private string GetUserFolderSyncStatesRestResource(int telleraUserId, bool foldersInErrorOnly = false)
        {
            // The CustomerId set in the constructor fills the first slot and the user id the
            // second.
            string result = string.Format(FolderSyncSyncStatesForUserRestResource, CustomerId.ToString(), telleraUserId);

            if (foldersInErrorOnly)
            {
                result += "?resyncOnly=true";
            }

            return result;
        }
    }
}
