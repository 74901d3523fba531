/*
 * Matching, classification and stubbing calls over the legacy message service; every method except
 * getMaxMessageSizeBytes takes a registration key first.
 */
namespace TELLERA.Datacenter.Services.Messaging
{
	public interface IMessagingService : ITelleraWebService
	{
		#region Methods

		long getMaxMessageSizeBytes();
		TELLERA.Datacenter.Legacy.MessageService.OrphanUserResponse[] getPotentialStubOrphans(string registrationKey, int[] users);

		/// <summary>
		/// source and storeMatches are both ints, so swapping them still compiles.
		/// </summary>
		TELLERA.Datacenter.Legacy.MessageService.MessageMatchResponse[] matchMessages2(string registrationKey, TELLERA.Datacenter.Legacy.MessageService.MessageMatchConstraints[] constraints, int source, int storeMatches);

		TELLERA.Datacenter.Legacy.MessageService.ImportUserResponse[] retrieveImportUsers(string registrationKey, string[] systemIds);

		TELLERA.Datacenter.Legacy.MessageService.ManualClassificationUserResponse[] retrieveManualClassificationUsers(string registrationKey);

		/// <summary>
		/// Takes systemIds, while retrieveUsersForStubbingPolicy below takes only the key; both
		/// return StubbingPolicyUserInfoResponse arrays.
		/// </summary>
		TELLERA.Datacenter.Legacy.MessageService.StubbingPolicyUserInfoResponse[] retrieveStubbingUsers(string registrationKey, string[] systemIds);

		TELLERA.Datacenter.Legacy.MessageService.StubbingPolicyUserInfoResponse[] retrieveUsersForStubbingPolicy(string registrationKey);

		/// <summary>
		/// stubMessages and unstubMessages share the StubbingMessageRequest type, so the compiler
		/// cannot tell which of the two calls a request array was built for.
		/// </summary>
		void stubMessages(string registrationKey, TELLERA.Datacenter.Legacy.MessageService.StubbingMessageRequest[] stubbingRequests);

		void tagMessages(string registrationKey, TELLERA.Datacenter.Legacy.MessageService.MessageClassificationRequest[] requests);

		void unstubMessages(string registrationKey, TELLERA.Datacenter.Legacy.MessageService.StubbingMessageRequest[] unstubRequests);
		#endregion
	}
}
