/*
 * Exposes the messaging service through IMessagingService by forwarding each call to the legacy
 * proxy in WebServiceObject. The proxy and the "/message" path go to BaseWebService in the
 * constructor. Arguments pass through unchanged except in matchMessages2.
 */
using TELLERA.Datacenter.Legacy.MessageService;

namespace TELLERA.Datacenter.Services.Messaging
{
	public class MessagingService : BaseWebService<TELLERA.Datacenter.Legacy.MessageService.MessageService>, IMessagingService
	{
        private const string constRelativePath = "/message";

        /// <summary>
        /// Internal, so only code in this assembly can create the service.
        /// </summary>
        internal MessagingService(IServicesConfiguration config) : base(new MessageService("https://datacenter.example/tellera"), "/message", config)
		{
		}

		/// <summary>
		/// This call takes no registration key, unlike the other methods here.
		/// </summary>
		public long getMaxMessageSizeBytes()
		{
			return WebServiceObject.getMaxMessageSizeBytes();
		}

		public OrphanUserResponse[] getPotentialStubOrphans(string registrationKey, int[] users)
		{
			return WebServiceObject.getPotentialStubOrphans(registrationKey, users);
		}

		public MessageMatchResponse[] matchMessages2(string registrationKey, MessageMatchConstraints[] constraints, int source, int storeMatches)
		{
			// The proxy takes the constraints before the registration key, so the first two
			// arguments change places here.
			return WebServiceObject.matchMessages2(constraints, registrationKey, source, storeMatches);
		}

		public ImportUserResponse[] retrieveImportUsers(string registrationKey, string[] systemIds)
		{
			return WebServiceObject.retrieveImportUsers(registrationKey, systemIds);
		}

		public ManualClassificationUserResponse[] retrieveManualClassificationUsers(string registrationKey)
		{
			return WebServiceObject.retrieveManualClassificationUsers(registrationKey);
		}

		public StubbingPolicyUserInfoResponse[] retrieveStubbingUsers(string registrationKey, string[] systemIds)
		{
			return WebServiceObject.retrieveStubbingUsers(registrationKey, systemIds);
		}

		public StubbingPolicyUserInfoResponse[] retrieveUsersForStubbingPolicy(string registrationKey)
		{
			return WebServiceObject.retrieveUsersForStubbingPolicy(registrationKey);
		}

		public void stubMessages(string registrationKey, StubbingMessageRequest[] stubbingRequests)
		{
			WebServiceObject.stubMessages(registrationKey, stubbingRequests);
		}

		public void tagMessages(string registrationKey, MessageClassificationRequest[] requests)
		{
			WebServiceObject.tagMessages(registrationKey, requests);
		}

		public void unstubMessages(string registrationKey, StubbingMessageRequest[] unstubRequests)
		{
			WebServiceObject.unstubMessages(registrationKey, unstubRequests);
		}
    }
}
