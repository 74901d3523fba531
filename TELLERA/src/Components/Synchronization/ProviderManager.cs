/*
 * Finds, configures and creates synchronization providers on top of a ProviderRegistry built at
 * construction from a provider directory. A provider counts as configured when ConfigManager holds
 * a stored object under PROVIDERS_COMPONENT for its id and the registry still defines that id.
 * Getting a live provider loads its stored config, creates the implementation from the
 * definition's type name, then calls Initialize with this manager, the description and the config,
 * disposing the instance if that throws. Failures while reading stored configs or creating
 * instances are caught and logged, and the caller gets null or an empty list.
 */
using System;
using System.Collections;
using log4net;

namespace TELLERA.Components.Synchronization
{
	using TELLERA.Components.Config;

	/// <summary>
	/// Manage synchronization providers.
	/// </summary>
	public class ProviderManager : IProviderManager
	{
		/// <summary>
		/// Key under PROVIDERS_COMPONENT whose value, when set, overrides the provider directory.
		/// </summary>
		private const string PROVIDER_DIRECTORY = "ProviderDirectory";
		/// <summary>
		/// Config component holding the directory setting and one stored config object per provider
		/// id.
		/// </summary>
		private const string PROVIDERS_COMPONENT = "PROVIDERS_COMPONENT";

		#region Sync Provider Management
		/// <summary>
		/// Returns ProviderDesc objects, not definitions, whose system and class both match
		/// exactly.
		/// </summary>
		public IEnumerable EnumSyncProviders(String systemType, String classType)
		{
			return m_registry.GetProvidersForSystem(systemType, classType);
		}
		#endregion

		#region Discovery methods
		public System.Collections.Specialized.StringCollection EnumSystemTypes()
		{
			return m_registry.SystemTypes;
		}

		public System.Collections.Specialized.StringCollection EnumSystemTypes(String classType)
		{
			// Null when no loaded definition has this class, since the registry's map then has no
			// entry for it.
			return m_registry.GetSystemsForClass(classType);
		}

		public System.Collections.Specialized.StringCollection EnumClassTypes()
		{
			return m_registry.ClassTypes;
		}

		/// <summary>
		/// A null id is ignored and a failed delete is only logged, so callers cannot tell whether
		/// the config was removed.
		/// </summary>
		public void DeleteProviderConfig(string providerId)
		{
			if (providerId == null)
				return;
			try
			{
				ConfigManager.Instance.DeleteObject(PROVIDERS_COMPONENT, providerId);
			}
			catch (Exception e)
			{
				m_logger.Warn("Unable to delete provider " + providerId, e);
			}
		}
		#endregion

		#region IProviderManager Members
		public IList EnumConfiguredProviders()
		{
			// Descriptions follow the order of ids returned by ConfigManager.ListObjects.
			IList defs = EnumConfiguredProviderDefs();

			IList result = new ArrayList(defs.Count);

			foreach (ProviderDefinition pd in defs)
				result.Add(pd.Desc);

			return result;
		}

		/// <summary>
		/// Retrieve a compatible provider synchronization provider.
		/// </summary>
		public ISyncProvider GetCompatibleProvider(String providerId, SyncType syncType)
		{
			// find the definition
			ProviderDefinition pd = FindCompatibleProvider(EnumConfiguredProviderDefs(), providerId, syncType);
			// Only configured providers are searched, and the match then goes through GetProvider,
			// which still has to load its config and initialize it.
			if (pd == null)
				return null;

			return GetProvider(pd);
		}

		/// <summary>
		/// Find a compatible provider description.
		/// </summary>
		public ProviderDesc GetCompatibleProviderDesc(String providerId, SyncType syncType)
		{
			// Unlike GetCompatibleProvider, this searches every loaded definition, configured or
			// not.
			ProviderDefinition pd = FindCompatibleProvider(m_registry.AllProviders, providerId, syncType);
			if (pd == null)
				return null;

			return pd.Desc;
		}

		public ProviderConfig CreateProviderConfig(string providerId)
		{
			// Builds a fresh config from the type's parameterless constructor; nothing is read
			// from storage.
			ProviderDefinition pd = m_registry[providerId];

			if (pd == null)
				return null;

			return CreateProviderConfigInstance(pd);
		}

		public ProviderConfig LoadProviderConfig(String providerId)
		{
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return null;

			// Type.GetType returns null for a name it cannot resolve, so an unknown config type is
			// logged and yields null.
			Type configType = System.Type.GetType(pd.Impl.ConfigTypeName);
			if (configType == null)
			{
				m_logger.Error("Unable to find provider configuration of type " + pd.Impl.ConfigTypeName);
				return null;
			}

			try
			{
				ProviderConfig config = ConfigManager.Instance.LoadObject<ProviderConfig>(PROVIDERS_COMPONENT, providerId, configType);
				if (config != null)
				{
					// Id and editor type come from the definition after loading; loading "abc" for
					// a definition whose id is "ABC" sets ProviderID to "ABC", since the registry
					// matches ids without case.
					config.EditorTypeName = pd.Impl.EditorTypeName;
					config.ProviderID = pd.Desc.ID;
				}
				return config;
			}
			catch (Exception e)
			{
				m_logger.Warn("Unable to load configuration for provider " + providerId, e);
				return null;
			}
		}

		public bool SaveProviderConfig(String providerId, ProviderConfig config)
		{
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return false;

			// The config's runtime type, not ProviderConfig, is passed to SaveObject; exceptions
			// from it reach the caller.
			ConfigManager.Instance.SaveObject(PROVIDERS_COMPONENT, providerId, config, config.GetType());
			return true;
		}

		/// <summary>
		/// Determine if a configuration is valid for a provider.
		/// </summary>
		public string ValidateProviderConfig(string providerId, ProviderConfig config)
		{
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return "Unable to find provider " + providerId;

			// A separate instance is created without Initialize, and the using block disposes it
			// after ValidateConfiguration returns or throws.
			ISyncProvider provider = CreateProviderInstance(pd);
			if (provider == null)
				return "Unable to load provider " + providerId;

			using (provider)
			{						  
				return provider.ValidateConfiguration(config);
			}
		}

		/// <summary>
		/// Retrieve a provider description.
		/// </summary>
		public ProviderDesc GetProviderDesc(string providerId)
		{
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return null;

			return pd.Desc;
		}
		#endregion

		/// <summary>
		/// Retrieve a synchronization provider.
		/// </summary>
		public ISyncProvider GetProvider(String providerId)
		{
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return null;

			return GetProvider(pd);
		}

		#region Private methods

		/// <summary>
		/// Create and intialize a provider from its definition.
		/// </summary>
		private ISyncProvider GetProvider(ProviderDefinition pd)
		{
			// The config is loaded first, so a provider with no stored or loadable config is never
			// instantiated.
			ProviderConfig config = LoadProviderConfig(pd.Desc.ID);
			if (config == null)
				return null;

			ISyncProvider provider = CreateProviderInstance(pd);
			if (provider == null)
				return null;

			try
			{
				provider.Initialize(this, pd.Desc, config);
			}
			catch (Exception e)
			{
				m_logger.Error("Error initializing provider "
					+ pd.Desc.Name, e);

				// The instance that failed Initialize is disposed before null is returned, so no
				// caller receives it.
				provider.Dispose();
				return null;
			}

			return provider;
		}

		/// <summary>
		/// Create an instance given a type name.
		/// </summary>
		private object CreateInstance(String type)
		{
			try
			{
				// Null for an unresolvable name; exceptions from Activator, such as a type without
				// a public parameterless constructor, are logged and also give null.
				Type concreteType = System.Type.GetType(type);
				if (concreteType == null)
					return null;

				return Activator.CreateInstance(concreteType);
			}
			catch (Exception e)
			{
				m_logger.Warn("Unable to create instance of " + type, e);
			}

			return null;
		}

		/// <summary>
		/// Enumerate the configured providers.
		/// </summary>
		/// <returns>Collection of provider definitions.</returns>
		private IList EnumConfiguredProviderDefs()
		{
			IList result = new ArrayList();
			try
			{
				// Stored ids the registry no longer defines are skipped; if listing throws, the
				// list comes back empty.
				System.Collections.Generic.List<string> providerIds = ConfigManager.Instance.ListObjects(PROVIDERS_COMPONENT);

				foreach (String providerId in providerIds)
				{
					ProviderDefinition pd = m_registry[providerId];
					if (pd != null)
						result.Add(pd);
				}
			}
			catch (Exception e)
			{
				m_logger.Warn("Unable to enumerate configured providers", e);
			}

			return result;
		}

		/// <summary>
		/// Find a compatible provider from the collection.
		/// </summary>
		private ProviderDefinition FindCompatibleProvider(ICollection providers, string providerId, SyncType syncType)
		{
			// The named provider supplies only the system type. The first entry with that system
			// and the requested sync type wins, which may be the named provider or another; class
			// type is not compared.
			ProviderDefinition pd = m_registry[providerId];
			if (pd == null)
				return null;

			String systemType = pd.Desc.SystemType;

			foreach (ProviderDefinition possible in providers)
			{
				ProviderDesc other = possible.Desc;
				if (other.SystemType == systemType && other.SyncType == syncType)
				{
					return possible;
				}
			}

			return null;
		}

		/// <summary>
		/// Create a provider config instance for a given definition.
		/// </summary>
		private ProviderConfig CreateProviderConfigInstance(ProviderDefinition pd)
		{
			// The type name must resolve to a ProviderConfig with a parameterless constructor; id
			// and editor type are copied from the definition as in LoadProviderConfig.
			ProviderConfig config = (ProviderConfig) CreateInstance(pd.Impl.ConfigTypeName);
			config.EditorTypeName = pd.Impl.EditorTypeName;
			config.ProviderID = pd.Desc.ID;
			return config;
		}

		/// <summary>
		/// Create a provider implementation instance for a given definition.
		/// </summary>
		private ISyncProvider CreateProviderInstance(ProviderDefinition pd)
		{
			return (ISyncProvider) CreateInstance(pd.Impl.TypeName);
		}
		#endregion

		public ProviderManager()
		{
			// When no directory is stored, the Providers folder under the application base
			// directory is used.
			string providerDirectory = ConfigManager.Instance.GetValue<string>(PROVIDERS_COMPONENT, PROVIDER_DIRECTORY)
				?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers");
			// The registry reads the definition files in its constructor, so they are loaded here,
			// once per manager.
			m_registry = new ProviderRegistry(providerDirectory);
		}

		#region Data Members
		private ProviderRegistry m_registry;
		private readonly ILog m_logger = LogManager.GetLogger(typeof(ProviderManager));
		#endregion
	}
}
