namespace TELLERA.Harvester.HarvesterCore.MessageMatch {
    using System;
    using TELLERA.Components;
    using TELLERA.Datacenter.Legacy.MessageService;

    /// <summary>
    /// Client of the message service, used for message matching, stubbing policy lookups and
    /// reporting restored or restubbed messages.
    /// </summary>
    public interface IMessageComponent {
        string RegistrationKey { get; set; }

        string MessageServerAuthority { get; }

        /// <summary>
        /// source and storeMatches take the integer values of MessageSource and
        /// MessageStoreMatches.
        /// </summary>
        MessageMatchResponse[] ResolveMessages(MessageMatchConstraints[] constraintsBatch, int source, int storeMatches);

        StubbingPolicyUserInfoResponse[] GetUsersToStubForVaultBox();

        OrphanUserResponse[] FindOrphans(int[] users);

        /// <summary>
        /// Reports messages whose attachments have been restored; UnstubTask also sends orphaned
        /// messages here.
        /// </summary>
        void UnstubMessages(StubbingMessageRequest[] requests);

        void ReStubMessages(StubbingMessageRequest[] requests);

        ImportUserResponse[] RetrieveImportUsers(String vaultboxKey, String[] systemIds);

        /// <summary>
        /// Returns the policy entries for the given system ids; UnstubTask treats policy id 0 as no
        /// stubbing policy.
        /// </summary>
        StubbingPolicyUserInfoResponse[] GetStubbingPoliciesForUsers(string vaultboxKey, String[] systemIds);

        /// <summary>
        /// Upper limit, in bytes, on message size.
        /// </summary>
        long GetMaxMessageSizeBytes();

        ManualClassificationUserResponse[] GetManualClassificationPolicies();

        void TagMessages(MessageClassificationRequest[] request);
    }

    /// <summary>
    /// Error is -1, so neither the values nor the names can be taken as a contiguous range.
    /// </summary>
    public enum MessageImportStatus {
		Error = -1,
		/// <summary>
		/// The message was found.
		/// </summary>
		Found = 0,
		/// <summary>
		/// The message was submitted to the datacenter for processing.
		/// </summary>
		Submitted = 1,
		/// <summary>
		/// The message was not found due to no matches or the fact that it has been stubbed and 
		/// no operation was specified concerning stubbed messages.
		/// </summary>
		NotFound = 2,
		/// <summary>
		/// The message was found, but the hash supplied didn't quite match the one retrieved from 
		/// the datacenter.  The message contents themselves may or may not have 
		/// been found, but the hashes for the importer simply did not match.  The message is then
		/// used as a match for the situation specified by CopyOperationEnum.
		/// </summary>
		FoundWithHashMismatch = 3,
		/// <summary>
		/// The message was found for the users requested.
		/// </summary>
		PresentForSpecifiedUsers = 4,
		/// <summary>
		/// The message was found, but for different users than the ones requested.
		/// </summary>
		NotPresentForSpecifiedUsers = 5
	}
    /// <summary>
    /// Where a message came from; sent to the service as an integer.
    /// </summary>
    public enum MessageSource {
        Capture = 0,
        Import = 1,
        Stubbing = 2
    }

    /// <summary>
    /// Whether matched messages are stored; sent to the service as an integer.
    /// </summary>
    public enum MessageStoreMatches {
        StoreAlways = 0,
        StoreNever = 1,
        StoreIfHashesExist = 2,
        StoreUpdateOnly = 3
    }
}
