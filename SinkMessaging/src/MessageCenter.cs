namespace SinkMessaging
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.DirectoryServices;
	using System.IO;
	using System.Text;
	using log4net;
	using TELLERA.Components.Serialization;
	using TELLERA.Components.Synchronization;
	using TELLERA.Datacenter;
	using SinkMessaging.ValderaMessages;

	public class MessageCenter
	{
		private readonly ILog m_logger = LogManager.GetLogger(typeof (MessageCenter));
		private readonly string m_name;
		private readonly string m_version;
		private readonly string m_regKey;
		private string m_hashedCustomerId = null;
		private Hashtable m_clients = new Hashtable();
		private readonly MessageServer.MessageServer m_server;
		private readonly BesMessageServer m_besMessageServer;
		private bool m_started;
		private ValderaConfig m_valderaConfig;
		private RewriteConfig m_rewriteConfig;
		private ReplicationConfig m_replicationConfig;
		private RimConfig m_rimConfig;
		private bool m_lostConnectionToBackend;
		private IDictionary m_serverRemap;
		private TELLERA.Datacenter.Services.Registration.IRegistrationService RegService { get; set; }
		private TELLERA.Datacenter.Services.Valdera.IValderaService ValderaService { get; set; }
		private static readonly string remapFilename = AppDomain.CurrentDomain.BaseDirectory + "\\serverRemap.txt";
		private SynchronizationComponent m_sync = null;
		private const string CONFIG_FILE_NAME = "redirector_hosts.xml";
		private readonly TELLERA.Components.ComponentContext m_context;
		private readonly RedirectorAgentConfig m_redirectorAgentConfig;

		public const int TimeoutInfo = 30;
		public const int TimeoutRepeat = 60;
		public const int UnconnectedMinutes = 15;
		public const int WebserviceTimeout = 120;

		protected TimeSpan? m_RedirectorWebServiceClientTimeout;

		private readonly Timer m_timer = new Timer();
		private readonly Hashtable m_backendServers = new Hashtable();
		private readonly Dictionary<string, WebClientInfo> m_webClients = new Dictionary<string, WebClientInfo>();
		private DateTime m_lastBackendContact = DateTime.MinValue;


		public MessageCenter(int port, String name, String version, String regKey) : this(port, name, version, regKey, ServicesManager.GetInstance().Valdera, ServicesManager.GetInstance().Registration)
		{
		}

		public MessageCenter(int port, String name, String version, String regKey, TELLERA.Datacenter.Services.Valdera.IValderaService valderaService, TELLERA.Datacenter.Services.Registration.IRegistrationService registrationService)
		{
			m_name = name;
			m_version = version;
			m_regKey = regKey;
			m_server = new MessageServer.MessageServer(port);

			RegService = registrationService;
			ValderaService = valderaService;

			// Setup BES management communications stuff.
			var cfg = new BesMessageServerConfig();
			m_besMessageServer = new BesMessageServer(cfg, new BesMessageServerTarget(cfg));

			SetupCallbacks();
			ReadServerRemap();
			Register();

			m_besMessageServer.Start();

			m_context = TELLERA.Components.ComponentContext.newInstance();
			m_redirectorAgentConfig = LoadReplicationConfig();

			SinkMessaging.WCF.QueryVALDERAServiceType.onGeneralConfigRequested = OnGeneralConfigRequested;
			SinkMessaging.WCF.QueryVALDERAServiceType.onReplicationScopeKeyRequested = OnReplicationScopeKeyRequested;
		}

		//=========================================================================
		//==                        Public Methods                         
		//=========================================================================

		public bool OnClientConnect(MessageServer.MessageClient client)
		{
			try
			{
				lock (client)
				{
					LogMessage(string.Format("MessageCenter: onClientConnect: {0}", client.RemoteEndPoint.Address));
					if (client.StateObject != null)
					{
						LogMessage("MessageCenter: onClientConnect called twice.");
					}
					Guid guid = Guid.NewGuid();
					client.StateObject = guid;
					lock (m_clients)
					{
						m_clients.Add(guid, new WrappedClient(client, this));
					}
					m_timer.addTask(new CheckSinkInfoTask(guid, DateTime.Now.AddSeconds(TimeoutInfo), this));
					SendMessage(new GreetingMessage(m_name, m_version), client);
					return true;
				}
			}
			catch (Exception e)
			{
				LogError(string.Format("MessageCenter: Caught exception in onClientConnect: {0}", e));
				return false;
			}
		}


		public void OnClientDisconnect(MessageServer.MessageClient client, string error)
		{
			lock (client)
			{
				// A client that closes before its connect handler has run has no state yet.
				WrappedClient wclient = client.StateObject == null ? null : GetWrappedClient((Guid)client.StateObject);
				lock (m_clients)
				{
					if (wclient != null) m_clients.Remove(client.StateObject);
				}
				if (wclient == null)
				{
					LogMessage(string.Format("MessageCenter: got client disconnect for unknown client: {0}, {1}", client.StateObject, error));
				} else
				{
					LogMessage(string.Format("MessageCenter: got client disconnect: {0}, {1}", wclient.sinkMachineName, error));
				}
			}
		}

		protected string OnGeneralConfigRequested(string sinkMachineName, string runningRedirectorVersion,
			string installedRedirectorVersion, string CurrentRewriteStateVersion, string CurrentReplicationStateVersion, string CurrentConfigVersion)
		{
			m_logger.Debug(String.Format("Enter OnGeneralConfigRequested. SinkMachineName:{0}, runningRedirectorVersion:{1}, installedRedirectorVersion:{2}, CurrentRewriteStateVersion:{3}, CurrentReplicationStateVersion:{4}, CurrentConfigVersion:{5}", sinkMachineName, runningRedirectorVersion, installedRedirectorVersion, CurrentRewriteStateVersion, CurrentReplicationStateVersion, CurrentConfigVersion));

			UpdateWebClientInfo(sinkMachineName, runningRedirectorVersion, installedRedirectorVersion,
				CurrentRewriteStateVersion, CurrentReplicationStateVersion, CurrentConfigVersion);

			var xmlDocument = new System.Xml.XmlDocument();
			var configurationResponse = xmlDocument.CreateElement("ConfigurationResponse");

			//
			//<ConfigurationResponse Authenticated="True">
			xmlDocument.AppendChild(configurationResponse);
			var attrAuthenticated = xmlDocument.CreateAttribute("Authenticated");
			configurationResponse.Attributes.Append(attrAuthenticated);
			attrAuthenticated.Value = "False";
			var attrConnectedToBackend = xmlDocument.CreateAttribute("ConnectedToBackend");
			configurationResponse.Attributes.Append(attrConnectedToBackend);
			attrConnectedToBackend.Value = Convert.ToString(!LostConnectionToBackend);
			var attrCustomerId = xmlDocument.CreateAttribute("CustomerID");
			configurationResponse.Attributes.Append(attrCustomerId);
			
			try
			{
				attrCustomerId.Value = HashedCustomerID;
				m_logger.Debug("Done appending CustomerID attribute, HashedCustomerID " + HashedCustomerID);
				sinkMachineName = sinkMachineName.ToLower();

				//only respond to authenticated machines
				if (AuthClient(sinkMachineName))
				{
					attrAuthenticated.Value = "True";

					if (m_rewriteConfig != null)
					{
						//only deliver rewriteconfig if the sink has an out of date version.

						bool sinkNeedsUpdate;
						try
						{
							sinkNeedsUpdate = (CurrentRewriteStateVersion != null && Convert.ToInt32(CurrentRewriteStateVersion) == m_rewriteConfig.version);
						}
						catch
						{
							sinkNeedsUpdate = false;
						}

						if (!sinkNeedsUpdate) configurationResponse.InnerXml += m_rewriteConfig.ToXml(m_valderaConfig.rewriteSuffix);
					}
					else
					{
						m_logger.Debug("Configuration was requested, but the internal rewrite configuration was unavailable");
					}


					//<ReplicationStateConfig Version="7684" />
					if (m_replicationConfig != null)
					{
						//only deliver replication config if the sink has an out of date version.

						bool sinkNeedsUpdate;
						try
						{
							sinkNeedsUpdate = (CurrentReplicationStateVersion != null && Convert.ToInt32(CurrentReplicationStateVersion) == m_replicationConfig.version);
						}
						catch
						{
							sinkNeedsUpdate = false;
						}

						if (!sinkNeedsUpdate) configurationResponse.InnerXml += m_replicationConfig.ToXml(sinkMachineName);
					}
					else
					{
						m_logger.Debug("Configuration was requested, but the internal replication state configuration was unavailable");
					}

					//<UpsellConfig Version="5656" UpsellSuffix="-vemono" Conditions="m;c;b;w">
					if (m_valderaConfig != null)
					{
						//only deliver general config if the sink has an out of date version.

						bool sinkNeedsUpdate;
						try
						{
							sinkNeedsUpdate = (CurrentConfigVersion != null && Convert.ToInt32(CurrentConfigVersion) == m_valderaConfig.version);
						}
						catch
						{
							sinkNeedsUpdate = false;
						}

						if (!sinkNeedsUpdate) configurationResponse.InnerXml += m_valderaConfig.ToXml();
					}
					else
					{
						m_logger.Debug("Configuration was requested, but the general configuration was unavailable");
					}
				}
				else
				{
					m_logger.Debug("Unable to authenticate client");
				}
			}
			catch (Exception ex)
			{
				m_logger.Error("Error constructing configuration response", ex);
			}



			return xmlDocument.OuterXml;
		}

		public void OnMessageReceive(MessageServer.MessageClient client, RawMessage msg)
		{
			lock (client)
			{
				var valderaMessage = AbstractValderaMessage.createMessage(msg);
				if (valderaMessage == null)
				{
					LogError("MessageCenter: couldn't get AbstractValderaMessage for RawMessage.");
					return;
				}
				WrappedClient wclient = GetWrappedClient((Guid)client.StateObject);
				if (wclient == null)
				{
					LogError(string.Format("MessageCenter: couldn't get WrappedClient {0} for message {1}.", client.StateObject, msg.GetType().FullName));
					return;
				}
				LogMessage(string.Format("Dispatching message {0} from client {1}", valderaMessage, wclient.sinkMachineName));
				DispatchMessage(valderaMessage, wclient);
			}
		}


		protected string OnReplicationScopeKeyRequested()
		{
			if (LostConnectionToBackend)
				throw new Exception("Not connected to TELLERA datacenter");

			var regComponent = new TELLERA.Components.Registration.RegistrationComponent(ServicesManager.GetInstance().Registration);
			return regComponent.GetReplicationScopeKey();
		}

		internal string CustomerID
		{
			get
			{
				ValderaConfig valderaConfig = m_valderaConfig;
				if (valderaConfig != null)
				{
					int i = m_regKey.IndexOf(".", StringComparison.Ordinal);
					return m_regKey.Substring(0, i) + valderaConfig.rewriteSuffix;
				}
				throw new Exception("Configuration appears to not have loaded correctly, couldn't obtain customer ID.");
			}
		}

		/// <summary>
		/// Obtains the base64 encoded customer id hash, calculates the hash if the cached result isn't available
		/// </summary>
		internal string HashedCustomerID
		{
			get
			{
				if (m_hashedCustomerId != null)
				{
					return m_hashedCustomerId;
				}

				try
				{
					using (System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create())
					{
						string customerIdString = CustomerID;
						LogMessage("String to hash: " + customerIdString);

						byte[] hashBytes = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(customerIdString));
						m_hashedCustomerId = Convert.ToBase64String(hashBytes);
						LogMessage("Hashed string: " + m_hashedCustomerId);
					}
					return m_hashedCustomerId;
				}
				catch (System.Reflection.TargetInvocationException tie)
				{
					m_logger.Error("Unable to retrieve HashedCustomerID. TELLERA Client is using MD5 to calculate CustomerID Hashed. This machine may have the FIPSAlgorithmPolicy enabled. Please see Microsoft KB 811833 http://support.microsoft.com/kb/811833 for further information", tie);
					throw;
				}
				catch (Exception ex)
				{
					m_logger.Error("Unable to retrieve HashedCustomerID", ex);
					throw;
				}
			}
		}

		internal bool LostConnectionToBackend
		{
			get { return m_lostConnectionToBackend; }
			set { m_lostConnectionToBackend = value; }
		}

		internal DateTime LastBackendContact
		{
			get { return m_lastBackendContact; }
		}

		public TimeSpan RedirectorWebServiceClientTimeout
		{
			get
			{
				if (m_RedirectorWebServiceClientTimeout.HasValue)
					return m_RedirectorWebServiceClientTimeout.Value;

				// the timeout is defined in the datacenter VALDERA_COMPONENT databag
				int t = TELLERA.Components.Config.ConfigManager.Instance.GetValue<int>("VALDERA_COMPONENT", "RedirectorTimeout");
				m_RedirectorWebServiceClientTimeout = new TimeSpan(0, 0, t);
				return m_RedirectorWebServiceClientTimeout.Value;
			}
			set
			{
				m_RedirectorWebServiceClientTimeout = value;
			}
		}

		public bool IsRunning() { return m_started; }

		public void SendMessage(
			AbstractValderaMessage valderaMessage, MessageServer.MessageClient client)
		{
			lock (client)
			{
				WrappedClient wclient = GetWrappedClient((Guid)client.StateObject);
				if (wclient == null)
				{
					LogError(string.Format("MessageCenter: couldn't get WrappedClient {0}.", client.StateObject));
					return;
				}
				LogMessage(string.Format("MessageCenter: sending message {0} to {1} ...", valderaMessage.GetType().FullName, wclient.sinkMachineName));
				client.SendMessage(valderaMessage.toRawMessage());
			}
		}

		public void Start()
		{
			m_started = true;
			m_server.Start();
			m_timer.addTask(new GetBackendInfoTask(DateTime.Now, this));
		}

		public void Stop()
		{
			if (m_started)
			{
				m_started = false;
				m_timer.cancel();
				m_besMessageServer.Stop();
				m_server.Stop();
			}
		}

		//=========================================================================
		//==                        Implementation                         
		//=========================================================================

		private bool AuthClient(string sinkMachineName)
		{
			LogMessage(string.Format("Received SinkInfoMessage from {0}.", sinkMachineName));
			string escapedDnDomain;
			if (isDn(sinkMachineName))
			{
				escapedDnDomain = sinkMachineName;
				LogMessage(string.Format("We got a DN {0}", escapedDnDomain));
			}
			else
			{
				LogMessage(string.Format("We got a MachineName {0}", sinkMachineName));
				sinkMachineName = RemapServerName(sinkMachineName);
				try
				{
					escapedDnDomain = GetExchServerDn(sinkMachineName);
				}
				catch (Exception e)
				{
					LogMessage(string.Format("Exception getting ExchServer DN for machine {0}: {1}", sinkMachineName, e));
					return false;
				}
			}

			var exists = false;
			if (escapedDnDomain != null)
			{
				lock (m_backendServers)
				{
					escapedDnDomain = ExchangeProviderUtils.EscapeCommas(escapedDnDomain);
					exists = m_backendServers.ContainsKey(escapedDnDomain);
				}
			}

			if (exists)
			{
				m_redirectorAgentConfig.Add(new RedirectorAgentInfo(sinkMachineName, true));
				SaveReplicationConfig(m_redirectorAgentConfig);
				LogMessage(string.Format("MessageCenter: added new client {0}.", escapedDnDomain));
				return true;
			}
			LogMessage(string.Format("MessageCenter: Got connection from unknown server {0}.  Aborting connection.", escapedDnDomain));
			return false;
		}

		private bool AuthClient(WrappedClient client, SinkInfoMessage info)
		{
			if (client.hasSinkInfo())
			{
				LogError(string.Format("MessageCenter: received second SinkInfo from client {0}.  Disconnecting...", client.sinkMachineName));
				client.disconnect("duplicate SinkInfo received on same connection");
				return false;
			}
			LogMessage(string.Format("Received SinkInfoMessage from {0}.", info.sinkMachineName));
			string escapedDnDomain;
			if (isDn(info.sinkMachineName))
			{
				escapedDnDomain = info.sinkMachineName.ToLower();
				LogMessage(string.Format("We got a DN {0}", escapedDnDomain));
			}
			else
			{
				string s = info.sinkMachineName;
				LogMessage(string.Format("We got a MachineName {0}", s));
				s = RemapServerName(s);
				try
				{
					escapedDnDomain = GetExchServerDn(s);
				} catch (Exception e)
				{
					LogMessage(string.Format("Exception getting ExchServer DN for machine {0}: {1}", s, e));
					client.disconnect("Exception getting ExchServer DN");
					return false;
				}
			}

			var exists = false;
			if (escapedDnDomain != null)
			{
				lock (m_backendServers)
				{
					escapedDnDomain = ExchangeProviderUtils.EscapeCommas(escapedDnDomain).ToLower();
					exists = m_backendServers.ContainsKey(escapedDnDomain);
				}
			}

			if (exists)
			{
				client.setSinkInfo(info);
				m_redirectorAgentConfig.Add(new RedirectorAgentInfo(escapedDnDomain, true));
				SaveReplicationConfig(m_redirectorAgentConfig);
				client.sinkMachineName = escapedDnDomain;
				LogMessage(string.Format("MessageCenter: added new client {0}.", escapedDnDomain));
				return true;
			}
			LogMessage(string.Format("MessageCenter: Got connection from unknown server {0}.  Aborting connection.", escapedDnDomain));
			client.disconnect("Connection from unknown server.");
			return false;
		}

		private bool isDn(string s)
		{
			if (s.IndexOf("=", StringComparison.Ordinal) != -1)
			{
				return true;
			}
			return false;
		}

		private ConfigUpdateMessage GetConfigUpdateMessage()
		{
			ValderaConfig valderaConfig = m_valderaConfig;
			if (valderaConfig == null)
			{
				return null;
			}
			return new ConfigUpdateMessage(valderaConfig.version, valderaConfig.rewriteSuffix, valderaConfig.valderaList);
		}

		private string GetExchServerDn(string machinename)
		{
			lock (this)
			{
				if (m_sync == null)
				{
					m_sync = new SynchronizationComponent(null, null);
				}
			}


			TELLERA.Components.Synchronization.Directory.Exchange.E2KDirectoryProviderConfig config = (TELLERA.Components.Synchronization.Directory.Exchange.E2KDirectoryProviderConfig) m_sync.ProviderManager.LoadProviderConfig("E2K.Directory");
			if (config == null)
			{
				return null;
			}
			foreach (string tree in config.Trees)
			{
				string path = "LDAP://" + config.Server + ":" + config.Port + "/cn=Configuration," + config.CreateQueryDomain(tree);
				AuthenticationTypes types = AuthenticationTypes.Secure | AuthenticationTypes.Delegation | AuthenticationTypes.ServerBind;
				DirectoryEntry searchRoot = new DirectoryEntry(path)
				{
					AuthenticationType = types
				};
				string filter = string.Format("(&(objectClass=msExchExchangeServer)(name={0}))", TELLERA.Components.Utils.StringUtils.EscapeLDAPLiteral(machinename));
				DirectorySearcher searcher = new DirectorySearcher(searchRoot, filter, new[] { "legacyExchangeDN" }, SearchScope.Subtree);
				SearchResult result;
				try
				{
					result = searcher.FindOne();
				} catch (System.Runtime.InteropServices.COMException e)
				{
					if (e.Message.ToLower().StartsWith("there is no such object on the server"))
						continue;
					throw;
				}
				if (result != null)
				{
					string s = ((string)result.Properties["legacyExchangeDN"][0]).ToLower();
					string destination = ExchangeProviderUtils.FormatSystemId(s).ToLower();
					return destination;
				}
			}
			throw new Exception("Could not find server with DN " + machinename);
		}

		private ReplicationStateDataMessage GetReplicationStateDataMessage(WrappedClient client)
		{
			if (m_replicationConfig == null)
			{
				return null;
			}
			if (!m_redirectorAgentConfig.IsReplicationEnabled(client.sinkMachineName))
			{
				return null;
			}
			string addr = m_replicationConfig.getAddressForServer(client.sinkMachineName);
			return new ReplicationStateDataMessage(m_replicationConfig.version, m_replicationConfig.replicationUsers, addr);
		}

		private RewriteStateDataMessage GetRewriteDataMessage()
		{
			if (m_rewriteConfig == null)
			{
				return null;
			}
			return new RewriteStateDataMessage(m_rewriteConfig.version, m_rewriteConfig.rewriteAddrs);
		}

		private void SetupCallbacks()
		{
			m_server.MessageReceived += OnMessageReceive;
			m_server.ClientConnected += OnClientConnect;
			m_server.ClientDisconnected += OnClientDisconnect;
		}

		private void ReadServerRemap()
		{
			try
			{
				if (File.Exists(remapFilename))
				{
					m_serverRemap = new HybridDictionary();
					StreamReader sr = File.OpenText(remapFilename);
					try
					{
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							if (!line.StartsWith("#"))
							{
								int i = line.IndexOf('=');
								if (i >= 0)
								{
									string s1 = line.Substring(0, i).Trim();
									string s2 = line.Substring(i + 1).Trim();
									if ((s1.Length > 0) && (s2.Length > 0))
									{
										m_serverRemap.Add(s1, s2);
									}
								}
							}
						}
						LogMessage(string.Format("Loaded server-remap file with {0} entries.", m_serverRemap.Count));
					}
					finally
					{
						sr.Close();
					}
				}
			}
			catch (Exception e)
			{
				LogMessage(string.Format("Exception reading remap file: {0}", e));
			}
		}

		private void Register()
		{
			RegService.saveClientVersion(m_regKey, m_version);
		}

		private string RemapServerName(string serverName)
		{
			if (m_serverRemap != null)
			{
				string s = (string)m_serverRemap[serverName];
				if (s != null)
				{
					LogMessage(string.Format("Remapped server name {0} to {1}.", serverName, s));
					return s;
				}
			}
			return serverName;
		}

		protected void UpdateWebClientInfo(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentRewriteVersion, string CurrentReplicationStateVersion, string CurrentConfigVersion)
		{
			WebClientInfo webClientInfo;

			//update last client for outbound webservice.
			lock (m_webClients)
			{
				if (!m_webClients.ContainsKey(sinkMachineName))
				{
					webClientInfo = new WebClientInfo { Name = sinkMachineName };
					lock (m_webClients)
					{
						m_webClients.Add(sinkMachineName, webClientInfo);
					}
				}
				else
				{
					lock (m_webClients)
					{
						webClientInfo = m_webClients[sinkMachineName];
					}
				}
			}

			webClientInfo.LastConnected = DateTime.UtcNow;
			webClientInfo.RunningVersion = runningRedirectorVersion;
			webClientInfo.InstalledVersion = installedRedirectorVersion;

			try
			{
				webClientInfo.RewriteVersion = Convert.ToInt32(CurrentRewriteVersion);
			}
			catch (Exception ex)
			{
				m_logger.Warn("Error getting numeric value of RewriteVersion", ex);
				webClientInfo.RewriteVersion = 0;
			}
			try
			{
				webClientInfo.ReplicationVersion = Convert.ToInt32(CurrentReplicationStateVersion);
			}
			catch (Exception ex)
			{
				m_logger.Warn("Error getting numeric value of ReplicationVersion", ex);
				webClientInfo.ReplicationVersion = 0;
			}
			try
			{
				webClientInfo.ConfigurationVersion = Convert.ToInt32(CurrentConfigVersion);
			}
			catch (Exception ex)
			{
				m_logger.Warn("Error getting numeric value of ConfigurationVersion", ex);
				webClientInfo.ConfigurationVersion = 0;
			}
		}
		//=============================================================================
		//==                Methods intended to be called by internal classes         
		//=============================================================================


		internal void BroadcastReplicationOffer()
		{
			foreach (DictionaryEntry value in CopyOfClients())
			{
				var wclient = (WrappedClient)value.Value;
				lock (wclient.messageClient)
				{
					SendReplicationOffer(wclient);
				}
			}
		}

		internal void BroadcastRewriteOffer()
		{
			foreach (DictionaryEntry value in CopyOfClients())
			{
				var wclient = (WrappedClient)value.Value;
				lock (wclient.messageClient)
				{
					SendRewriteOffer(wclient);
				}
			}
		}

		internal void BroadcastUnconnected()
		{
			foreach (DictionaryEntry value in CopyOfClients())
			{
				var wclient = (WrappedClient)value.Value;
				lock (wclient.messageClient)
				{
					SendUnconnectedMessage(wclient);
				}
			}
		}

		internal void BroadcastValderaConfig()
		{
			foreach (DictionaryEntry value in CopyOfClients())
			{
				var wclient = (WrappedClient)value.Value;
				lock (wclient.messageClient)
				{
					SendConfigMessage(wclient);
				}
			}
		}

		/// <summary>
		/// The clients as they are now, so that each can be locked after the table's lock is left:
		/// connects, disconnects and messages lock the client before the table.
		/// </summary>
		private Hashtable CopyOfClients()
		{
			lock (m_clients)
			{
				return (Hashtable)m_clients.Clone();
			}
		}

		internal void DispatchMessage(AbstractValderaMessage msg, WrappedClient client)
		{
			var sinfo = msg as SinkInfoMessage;

			if (sinfo != null)
			{
				if (AuthClient(client, sinfo))
				{
					SendConfigMessage(client);
					if (m_lostConnectionToBackend)
					{
						SendUnconnectedMessage(client);
					} else
					{
						SendRewriteOffer(client);
						SendReplicationOffer(client);
					}
				}
				return;
			}

			if (msg is RewriteStateResponseMessage)
			{
				var rMsg = (RewriteStateResponseMessage)msg;
				switch (rMsg.code)
				{
					case RewriteStateResponseMessage.CODE_DONT_SEND:
						client.rewriteVersion = Math.Max(client.rewriteVersion, client.lastOfferedRewriteVersion);
						break;
					case RewriteStateResponseMessage.CODE_SEND:
						SendRewriteMessage(client);
						break;
					case RewriteStateResponseMessage.CODE_TRY_LATER:
						DateTime triggerTimeRetry = DateTime.Now.AddSeconds(TimeoutRepeat);
						m_timer.addTask(new SendRewriteOfferTask(client.clientGuid, triggerTimeRetry, this));
						break;
					default:
						LogError(string.Format("dispatchMessage: unrecognized code for {0}: {1}", "RewriteStateResponseMessage", rMsg.code));
						break;
				}
				return;
			}

			if (msg is ReplicationStateResponseMessage)
			{
				var rMsg = (ReplicationStateResponseMessage)msg;
				switch (rMsg.code)
				{
					case ReplicationStateResponseMessage.CODE_DONT_SEND:
						client.ReplicationVersion = Math.Max(client.ReplicationVersion, client.lastOfferedReplicationVersion);
						break;
					case ReplicationStateResponseMessage.CODE_SEND:
						SendReplicationMessage(client);
						break;
					case ReplicationStateResponseMessage.CODE_TRY_LATER:
						DateTime triggerTimeRetry = DateTime.Now.AddSeconds(TimeoutRepeat);
						m_timer.addTask(new SendReplicationOfferTask(client.clientGuid, triggerTimeRetry, this));
						break;
					default:
						LogError(string.Format("dispatchMessage: unrecognized code for {0}: {1}", "ReplicationStateResponseMessage", rMsg.code));
						break;
				}
				return;
			}

			if (msg is PingRequestMessage)
			{
				var reply = new PingResponseMessage();
				SendMessage(reply, client.messageClient);
				return;
			}

			if (msg is DiagnosticEmailMessage)
			{
				var diagnosticEmailMessage = (DiagnosticEmailMessage)msg;
				LogMessage("Received Diagnostic message " + diagnosticEmailMessage.Guid + diagnosticEmailMessage.Stage + " from " + client.sinkMachineName);
				m_context.logComponent.LogDiagnosticMessage(m_regKey, diagnosticEmailMessage.Guid, diagnosticEmailMessage.Stage, client.sinkMachineName, diagnosticEmailMessage.TimeStamp.ToString("r"));
				return;
			}

			// ping response comes when the sink responds to the
			// GetMessageServerInfoTask.  we dont currently use
			// this information, but this may change in the future.
			if (msg is PingResponseMessage)
			{
				return;
			}

			if (msg is CustomerIdRequestMessage)
			{
				SendCustomerIdResponseMessage(client);
				return;
			}

			LogError(string.Format("MessageCenter: unrecognized message type: {0}", msg.GetType().FullName));
		}

		internal void GetBackendInfo()
		{
			LogMessage("MessageCenter: getting config information from backend...");
			TELLERA.Datacenter.Legacy.ValderaService.RimDataResponse info = null;
			var valderaService = ValderaService;
			var request = new TELLERA.Datacenter.Legacy.ValderaService.RimDataRequest
			{
				sinkConfigVersion = m_rewriteConfig == null ? -1 : m_rewriteConfig.version,
				valderaConfigVersion = m_valderaConfig == null ? -1 : m_valderaConfig.version,
				replicationConfigVersion = m_replicationConfig == null ? -1 : m_replicationConfig.version
			};

			try
			{
				info = valderaService.getRimConfig(m_regKey, request);
			} catch (System.Net.WebException e)
			{
				LogMessage(string.Format("WebException: status = {0}\n{1}", e.Status, e));
				valderaService.Disconnect();
			}
			catch (Exception e)
			{
				LogMessage(string.Format("MessageCenter: Exception in backend call: {0}", e));
				valderaService.Disconnect();
			}
			var updateInfo = false;

			if (info == null)
			{
				ScheduleTask(new CheckUnconnectedTask(m_lastBackendContact, DateTime.Now.AddMinutes(UnconnectedMinutes), this));
				return;
			}
			switch (info.status)
			{
				case 2:
					LogMessage("Bad registration: backend doesn't recognize us.");
					valderaService.Disconnect();
					ScheduleTask(new CheckUnconnectedTask(m_lastBackendContact, DateTime.Now.AddMinutes(UnconnectedMinutes), this));
					return;
				default:
					LogMessage("Unknown response from backend.");
					valderaService.Disconnect();
					ScheduleTask(new CheckUnconnectedTask(m_lastBackendContact, DateTime.Now.AddMinutes(UnconnectedMinutes), this));
					return;
				case 1:
					if (m_lostConnectionToBackend)
					{
						updateInfo = true;
					}
					m_lastBackendContact = DateTime.Now;
					m_lostConnectionToBackend = false;
					break;
			}
			if (info.eventSinkConfig != null)
			{
				m_rewriteConfig = new RewriteConfig(info.eventSinkConfig);
				LogMessage(string.Format("MessageCenter: got new rewriteConfig version {0}.", m_rewriteConfig.version));
				ScheduleTask(new SendRewriteConfigTask(DateTime.Now, this));
			}
			if (info.valderaConfig != null)
			{
				m_valderaConfig = new ValderaConfig(info.valderaConfig);
				LogMessage(string.Format("MessageCenter: got new valderaConfig version {0}.", m_valderaConfig.version));
				ScheduleTask(new SendValderaConfigTask(DateTime.Now, this));
			}
			if (info.replicationConfig != null)
			{
				m_replicationConfig = new ReplicationConfig(info.replicationConfig);
				LogMessage(string.Format("MessageCenter: got new replicationConfig version {0}.", m_replicationConfig.version));
				ScheduleTask(new SendReplicationConfigTask(DateTime.Now, this));
			}

			if (info.rimConfig != null)
			{
				m_rimConfig = new RimConfig(info.rimConfig);
				LogMessage(string.Format("MessageCenter: got new rimConfig version {0}.", info.rimConfig));
				m_besMessageServer.AddPushes(m_rimConfig.getMessages());
			}

			if (updateInfo)
			{
				BroadcastValderaConfig();
				BroadcastRewriteOffer();
				BroadcastReplicationOffer();
			}

			var servers = new ArrayList();
			lock (m_clients)
			{
				foreach (DictionaryEntry value in m_clients)
				{
					var client = (WrappedClient)value.Value;
					if (client.sinkMachineName != null)
					{
						var sdata = new TELLERA.Datacenter.Legacy.ValderaService.ServerData
						{
							eventSinkConfigVersion = client.rewriteVersion,
							valderaConfigVersion = client.configVersion,
							internalName = client.sinkMachineName,
							softwareVersion = client.runningVersion,
							installedSoftwareVersion = client.installedVersion,
							logEvents = null
						};
						servers.Add(sdata);
					}
				}
			}

			//and add all the webservice clients

			lock (m_webClients)
			{
				var webClientsCopy = new List<WebClientInfo>(m_webClients.Values);
				foreach (var webClient in webClientsCopy)
				{
					if (webClient.Name != null)
					{
						// Determine if the item has expired
						var ts = DateTime.UtcNow.Subtract(webClient.LastConnected);
						if (ts.CompareTo(RedirectorWebServiceClientTimeout) > 0)
						{
							// prune expired client
							m_logger.Debug("Removing " + webClient.Name + " from our webclients Dictionary");
							m_webClients.Remove(webClient.Name);
							m_logger.Debug("Removed " + webClient.Name + " from our webclients Dictionary");
							continue;
						}

						var serverData = new TELLERA.Datacenter.Legacy.ValderaService.ServerData
						{
							eventSinkConfigVersion = webClient.RewriteVersion,
							valderaConfigVersion = webClient.ConfigurationVersion,
							internalName = webClient.Name.ToLower(),
							softwareVersion = webClient.RunningVersion,
							installedSoftwareVersion = webClient.InstalledVersion,
							logEvents = null
						};
						servers.Add(serverData);
					}
				}
				webClientsCopy.Clear();
			}

			var ss = new TELLERA.Datacenter.Legacy.ValderaService.ServerData[servers.Count];
			for (var i = 0; i < servers.Count; ++i)
			{
				ss[i] = (TELLERA.Datacenter.Legacy.ValderaService.ServerData)servers[i];
			}

			try
			{
				var addrs = valderaService.sendServerData(m_regKey, request.valderaConfigVersion, request.sinkConfigVersion, ss);
				lock (m_backendServers)
				{
					m_backendServers.Clear();
					foreach (var addr in addrs)
					{
						m_backendServers.Add(addr.ToLower(), true);
					}
				}

			}
			catch (Exception e)
			{
				LogError(string.Format("Exception sending server data: {0}", e));
			}
		}

		internal WrappedClient GetWrappedClient(Guid clientGuid)
		{
			WrappedClient o;
			lock (m_clients)
			{
				o = (WrappedClient)m_clients[clientGuid];
			}
			return o;
		}

		internal RedirectorAgentConfig LoadReplicationConfig()
		{
			var config = new RedirectorAgentConfig();
			try
			{
				
				var execPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				var file = new FileInfo(execPath + "\\" + CONFIG_FILE_NAME);
				if (file.Exists)
				{
					var serializer = new ComponentSerializer(typeof(RedirectorAgentConfig));
					using (var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
					{
						var tConfig = (RedirectorAgentConfig)serializer.Deserialize(fs);
						if (tConfig != null)
						{
							config = tConfig;
						}
					}
				}
			}
			catch (Exception e)
			{
				LogError(string.Format("MessageCenter: Caught exception in loadReplicationConfig: {0}", e));
			}
			return config;
		}

		internal void LogError(string s)
		{
			Console.WriteLine(s);
			m_logger.Error(s);
		}

		internal void LogMessage(string s)
		{
			Console.WriteLine(s);
			m_logger.Debug(s);
		}

		internal void SaveReplicationConfig(RedirectorAgentConfig config)
		{
			if (config != null)
			{
				try
				{
					var execPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					var file = new FileInfo(execPath + "\\" + CONFIG_FILE_NAME);
					var serializer = new ComponentSerializer(typeof(RedirectorAgentConfig));
					using (var fs = new FileStream(file.FullName, FileMode.Create, FileAccess.Write))
					{
						serializer.Serialize(fs, m_redirectorAgentConfig);
					}
				}
				catch (Exception e)
				{
					LogError(string.Format("MessageCenter: Caught exception in saveReplicationConfig: {0}", e));
				}
			}
		}

		internal void ScheduleTask(ITask t)
		{
			m_timer.addTask(t);
		}

		internal void SendConfigMessage(WrappedClient client)
		{
			ConfigUpdateMessage msg = GetConfigUpdateMessage();
			if (msg != null)
			{
				client.sendMessage(msg);
				client.configVersion = Math.Max(client.configVersion, msg.ConfigVersion);
			}
		}


		internal void SendCustomerIdResponseMessage(WrappedClient client)
		{
			try
			{
				var m = new CustomerIdMessage(HashedCustomerID);
				client.sendMessage(m);
			}
			catch (Exception ex)
			{
				var errCustomerId = new Exception("Unable to generate customer ID message", ex);
				m_logger.Error(errCustomerId.Message, errCustomerId);
			}
		}

		internal void SendReplicationMessage(WrappedClient client)
		{
			ReplicationStateDataMessage msg = GetReplicationStateDataMessage(client);
			if (msg != null)
			{
				client.sendMessage(msg);
				client.ReplicationVersion = Math.Max(client.ReplicationVersion, msg.Version);
			}
		}

		internal void SendReplicationOffer(WrappedClient client)
		{
			if (client.protocolVersion > 1)
			{
				m_logger.Debug("sending replication offer ...");
				if (m_replicationConfig != null)
				{
					int v = m_replicationConfig.version;
					m_logger.Debug("sending replication offer with version " + v);
					client.sendMessage(new ReplicationStateUpdateMessage(v));
					client.lastOfferedReplicationVersion = v;
				}
				else
				{
					m_logger.Debug("replicationConfig is null ...");
				}
			}
			else
			{
				m_logger.Debug("not sending replication offer to old client " + client.sinkMachineName);
			}
		}

		internal void SendRewriteMessage(WrappedClient client)
		{
			RewriteStateDataMessage msg = GetRewriteDataMessage();
			if (msg != null)
			{
				client.sendMessage(msg);
				client.rewriteVersion = Math.Max(client.rewriteVersion, msg.version);
			}
		}

		internal void SendRewriteOffer(WrappedClient client)
		{
			if (m_rewriteConfig != null)
			{
				int i = m_rewriteConfig.version;
				client.sendMessage(new RewriteStateUpdateMessage(i));
				client.lastOfferedRewriteVersion = i;
			}
		}

		internal void SendUnconnectedMessage(WrappedClient client)
		{
			client.sendMessage(new ValderaUnconnectedInfoMessage());
		}
	}
}
