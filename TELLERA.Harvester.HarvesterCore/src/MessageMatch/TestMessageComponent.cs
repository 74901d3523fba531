/*
 * Implements IMessageComponent with fixed, in-memory answers. Every message match reports
 * NotFound. One stubbing policy covers a single user and TEST_SYSTEM_ID, and one import user is
 * returned whatever the inputs. Stub, unstub and tag calls change nothing, so results never depend
 * on earlier calls.
 */
namespace TELLERA.Harvester.HarvesterCore.MessageMatch {
    using TELLERA.Components.Registration;

    using TELLERA.Datacenter.Legacy.MessageService;

    internal class TestMessageComponent : IMessageComponent {
        /// <summary>
        /// This is the only system ID in the policy returned by GetUsersToStubForVaultBox.
        /// </summary>
        public const string TEST_SYSTEM_ID = "cn=testuser,cn=recipients,ou=exampleorg,o=example org";

        private string m_registrationKey;

        /// <summary>
        /// The registration component is not stored, so RegistrationKey stays null until it is set
        /// or the two-argument constructor is used.
        /// </summary>
        public TestMessageComponent(RegistrationComponent registrationComponent) {
            // no-op
        }

        /// <summary>
        /// Chains to the one-argument constructor first, then keeps vbRegistration as the
        /// registration key.
        /// </summary>
        public TestMessageComponent(RegistrationComponent registrationComponent, string vbRegistration):this(registrationComponent) {
            m_registrationKey = vbRegistration;
        }

        public string RegistrationKey {
            get { return m_registrationKey; }
            set { m_registrationKey = value; }
        }

        public string MessageServerAuthority {
            get { return "https://messages.example"; }
        }

        /// <summary>
        /// Returns one response per constraint, so a batch of 3 yields 3 NotFound responses; a null
        /// batch throws on Length.
        /// </summary>
        public MessageMatchResponse[] ResolveMessages(MessageMatchConstraints[] constraintsBatch, int source, int sourceMatches) {
            return CreateMatchResponses(constraintsBatch.Length);
        }

        private static MessageMatchResponse[] CreateMatchResponses(int length) {
            MessageMatchResponse[] matchResponses = new MessageMatchResponse[length];
            for(int i = 0; i < matchResponses.Length; i++) {
                matchResponses[i] = new MessageMatchResponse();
                // Sets the match status through MessageMatchResponseExtension rather than a field
                // on the response.
                MessageMatchResponseExtension.MatchStatusSet(matchResponses[i], MessageImportStatus.NotFound);
                matchResponses[i].partitionID = 0;
                // A storageID of -1 together with partition 0 marks the response as having no
                // stored copy.
                matchResponses[i].storageID = -1;
            }
            return matchResponses;
        }

        /// <summary>
        /// Returns one policy for user 1000 with an age threshold of 7 and equal inline and
        /// attachment size thresholds.
        /// </summary>
        public StubbingPolicyUserInfoResponse[] GetUsersToStubForVaultBox() {
            StubbingPolicyUserInfoResponse policyInfoResponse = new StubbingPolicyUserInfoResponse();
            policyInfoResponse.policyName = "test";
            policyInfoResponse.policyID = 1;
            policyInfoResponse.ageThreshold = 7;
            policyInfoResponse.inlineSizeThreshold = 10485760;
            policyInfoResponse.attachmentSizeThreshold = 10485760;
            policyInfoResponse.userIDs = new int[] { 1000 };
            policyInfoResponse.systemIDs = new string[] { TEST_SYSTEM_ID };
            return new StubbingPolicyUserInfoResponse[] { policyInfoResponse };
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can loop over it without a check.
        /// </summary>
        public OrphanUserResponse[] FindOrphans(int[] users) {
            return new OrphanUserResponse[0];
        }

        public void UnstubMessages(StubbingMessageRequest[] requests) {
            // no-op
        }

        public void ReStubMessages(StubbingMessageRequest[] requests) {
            // no-op
        }

        /// <summary>
        /// Ignores both arguments and reports user 1 with a retention period of 0.
        /// </summary>
        public ImportUserResponse[] RetrieveImportUsers(string vaultboxKey, string[] systemIds) {
            ImportUserResponse importUserResponse = new ImportUserResponse();
            importUserResponse.userID = 1;
            importUserResponse.retentionPeriod = 0;
            return new ImportUserResponse[] { importUserResponse };
        }

        /// <summary>
        /// A policyID of -1 is returned for user 1 whatever key or system IDs are passed.
        /// </summary>
        public StubbingPolicyUserInfoResponse[] GetStubbingPoliciesForUsers(string vaultboxKey, string[] systemIds) {
            StubbingPolicyUserInfoResponse policyInfoResponse = new StubbingPolicyUserInfoResponse();
            policyInfoResponse.policyID = -1;
            policyInfoResponse.userIDs = new int[] { 1 };
            return new StubbingPolicyUserInfoResponse[] { policyInfoResponse };
        }

        /// <summary>
        /// Returns a fixed limit of 5120000 bytes.
        /// </summary>
        public long GetMaxMessageSizeBytes() {
            return 5120000;
        }

        public ManualClassificationUserResponse[] GetManualClassificationPolicies() {
            return new ManualClassificationUserResponse[0];
        }

        public void TagMessages(MessageClassificationRequest[] request) {
            // no-op
        }
    }
}
