/*
 * Wraps the messaging web service in one method per operation. Every wrapped call turns a
 * WebException into a DatacenterAccessException that names the operation and keeps the original as
 * its inner exception. Other exceptions pass through unchanged. The server authority is taken once
 * from the service URL in the constructor. Most calls send m_registrationKey, but
 * RetrieveImportUsers and GetStubbingPoliciesForUsers use the key passed in, and
 * GetMaxMessageSizeBytes sends no key.
 */
using System;
using System.Net;

using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Services.Messaging;
using TELLERA.Components.Logging;
using TELLERA.Components.Registration;
using TELLERA.Components.WebServices;


namespace TELLERA.Harvester.HarvesterCore.MessageMatch
{
	public class MessageComponent : IMessageComponent
	{
        /// <summary>
        /// Stays null unless the third constructor or the RegistrationKey setter assigns it. Calls
        /// made before that send a null key.
        /// </summary>
        private string m_registrationKey;
        private string m_messageServerAuthority;

        private IMessagingService m_messageService { get; set; }

        /// <summary>
        /// Uses the Messaging service from the ServicesManager singleton.
        /// </summary>
        public MessageComponent( RegistrationComponent registrationComponent )
            : this( registrationComponent, ServicesManager.GetInstance().Messaging )
        {
        }

        public MessageComponent( RegistrationComponent registrationComponent, IMessagingService service )
        {
            m_messageService = service;

            // The service and its WebServiceFullURL must be non-null, or the constructor throws
            // NullReferenceException.
            var uri = service.WebServiceFullURL;
            m_messageServerAuthority = uri.GetLeftPart( UriPartial.Authority );
        }

        public string MessageServerAuthority
        {
            get { return m_messageServerAuthority; }
        }

	    /// <summary>
	    /// Chains through the first constructor, so the service always comes from ServicesManager,
	    /// and then stores the key.
	    /// </summary>
	    public MessageComponent( RegistrationComponent registrationComponent, string vbRegistration )
	        : this( registrationComponent )
	    {
	        m_registrationKey = vbRegistration;
	    }

	    public string RegistrationKey
	    {
	        get { return m_registrationKey; }
	        set { m_registrationKey = value; }
	    }


		#region Service Calls
		/// <summary>
		/// Resolve a message against the TELLERA context.
		/// </summary>
		public MessageMatchResponse[] ResolveMessages( MessageMatchConstraints[] constraintsBatch, int source, int storeMatches )
        {
            try
            {
                return m_messageService.matchMessages2(m_registrationKey, constraintsBatch, source, storeMatches);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.matchMessages", exception);
            }
        }

        public StubbingPolicyUserInfoResponse[] GetUsersToStubForVaultBox( )
        {
            try
            {
                return m_messageService.retrieveUsersForStubbingPolicy(m_registrationKey);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.retrieveUsersForStubbingPolicy", exception);
            }
        }

        public OrphanUserResponse[] FindOrphans( int[] users )
        {
             try
            {
                return m_messageService.getPotentialStubOrphans(m_registrationKey, users);
            }
             catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.getPotentialStubOrphans", exception);
            }
        }

        public void UnstubMessages( StubbingMessageRequest[] requests ) 
        {
            try
            {
                m_messageService.unstubMessages(m_registrationKey, requests);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.unstubMessages", exception);
            }
        }

        public void ReStubMessages( StubbingMessageRequest[] requests ) 
        {
            try
            {
                m_messageService.stubMessages(m_registrationKey, requests);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.stubMessages", exception);
            }
        }

        /// <summary>
        /// Retrieve a list of users from the data center that make up the import senders.
        /// </summary>
        /// <param name="vaultboxKey">VaultBox registration key</param>
        /// <param name="systemIds">System ids</param>
        /// <returns>a list of import users.</returns>
	    public ImportUserResponse[] RetrieveImportUsers( string vaultboxKey, string[] systemIds )
	    {
            try
            {
                return m_messageService.retrieveImportUsers(vaultboxKey, systemIds);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.retrieveImportUsers", exception);
            }
	    }

        /// <summary>
        /// Retrieve a list of users from the data center that make up the submission senders.
        /// </summary>
        /// <param name="vaultboxKey">Vault Box registration key</param>
        /// <param name="systemIds">System ids</param>
        /// <returns>a list of submission users.</returns>
        public StubbingPolicyUserInfoResponse[] GetStubbingPoliciesForUsers( string vaultboxKey, string[] systemIds )
        {
            try
            {
                return m_messageService.retrieveStubbingUsers(vaultboxKey, systemIds);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.retrieveStubbingUsers", exception);
            }
        }

        /// <summary>
        /// The only service call here that sends no registration key.
        /// </summary>
        public long GetMaxMessageSizeBytes()
        {
            try
            {
                return m_messageService.getMaxMessageSizeBytes();
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.retrieveStubbingUsers", exception);
            }
        }

        /// <summary>
        /// Retrieves a list of users in the TELLERA context that are set up for manual retention
        /// </summary>
        public ManualClassificationUserResponse[] GetManualClassificationPolicies()
        {
            try
            {
                return m_messageService.retrieveManualClassificationUsers(m_registrationKey);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.retrieveManualClassificationUsers", exception);
            }
        }

        /// <summary>
        /// Requests a batch of messages to be tagged according to their manual retention specification
        /// </summary>
        public void TagMessages(MessageClassificationRequest[] request)  
        { 
            try
            {
                m_messageService.tagMessages(m_registrationKey, request);
            }
            catch (WebException exception)
            {
                throw new DatacenterAccessException("MessageService.tagMessages", exception);
            }
        }
        
        #endregion

    }
}
