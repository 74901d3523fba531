using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using log4net;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Provider registry, context aware provider collection.
	/// </summary>
	public class ProviderRegistry
	{
		private string m_basePath;
		// Ids are matched without case, as the registry keys that hold their configs are (Mono's
		// registry lists them in lower case).
		private IDictionary m_providers = new HybridDictionary(true);
		private StringCollection m_systemTypes = new StringCollection();
		private StringCollection m_classTypes = new StringCollection();
		private Hashtable m_classToSystem = new Hashtable();
		private bool m_defsLoaded;

		private readonly ILog m_logger =
			LogManager.GetLogger(typeof(ProviderRegistry));

		/// <summary>
		/// Construct a provider registry that loads its definitions from the specified directory.
		/// </summary>
		public ProviderRegistry(string basePath)
		{
			m_basePath = basePath;
			LoadProviderDefinitions();
		}

		public string BasePath
		{
			get { return m_basePath; }
		}

		#region Provider Definition Cache

		/// <summary>
		/// Load provider definitions from the base path.
		/// </summary>
		public void LoadProviderDefinitions()
		{
			// Loading happens at most once after a successful pass. A failed or empty pass leaves
			// the flag false, so a later call retries.
			if (m_defsLoaded)
			{
				m_logger.Debug("Provider definitions already loaded.");
				return;
			}

			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ProviderDefinitionList));

				string[] files = System.IO.Directory.GetFiles(BasePath, "*.xml");
				// An empty folder returns before the flag is set.
				if (files.Length == 0)
				{
					m_logger.Warn(BasePath + " doesn't contain any provider definitions");
					return;
				}

				m_logger.Info("Loading provider defintions from " + BasePath);

				foreach (string file in files)
				{
					// Each file is opened on its own, so one unreadable file does not stop the
					// rest.
					StreamReader reader;
					try
					{
						reader = new StreamReader(file, System.Text.Encoding.UTF8);
					}
					catch (Exception e)
					{
						m_logger.Warn("Unable to open " + file, e);
						continue;
					}
					
					try
					{
						m_logger.Debug("Loading definitions from " + file);

						// A file that fails to parse is logged and skipped. Definitions it had
						// already added before the failure stay in the registry.
						ProviderDefinitionList list =
							(ProviderDefinitionList) serializer.Deserialize(reader);

						foreach (ProviderDefinition pd in list.Definitions)
						{
							// default the capabilities based on the sync type
							if (pd.Desc.Capabilities == 0)
							{
								// Rim defaults to HubSync, Unknown stays Unknown, and every other
								// sync type gets ClientSync.
								pd.Desc.Capabilities =  pd.Desc.SyncType == SyncType.Unknown ? SyncCapabilities.Unknown
									: pd.Desc.SyncType == SyncType.Rim ? SyncCapabilities.HubSync
									: SyncCapabilities.ClientSync;
							}

							m_providers[pd.Desc.ID] = pd;

							if (!m_systemTypes.Contains(pd.Desc.SystemType))
								m_systemTypes.Add(pd.Desc.SystemType);
							if (!m_classTypes.Contains(pd.Desc.ClassType))
								m_classTypes.Add(pd.Desc.ClassType);

							// Records each system once per class, for GetSystemsForClass.
							StringCollection systems = (StringCollection) m_classToSystem[pd.Desc.ClassType];
							if (systems == null || !systems.Contains(pd.Desc.SystemType))
							{
								if (systems == null)
									systems = new StringCollection();
								systems.Add(pd.Desc.SystemType);
								m_classToSystem[pd.Desc.ClassType] = systems;
							}

							m_logger.Debug("Adding " + pd.Desc.SyncType + " sync provider "
								+ pd.Desc.Name + " (" + pd.Desc.ID + ")");
						}
					}
					catch (Exception e)
					{
						m_logger.Warn("Unable to read provider definitions from " + file, e);
					}
					finally
					{
						// Always closes the file, even after a parse error.
						reader.Close();
					}
				}

				m_logger.Info("Loaded " + m_providers.Count + " provider definitions");
				m_defsLoaded = true;
			}
			catch (Exception e)
			{
				m_logger.Error("Error loading provider definitions", e);
			}
		}

		/// <summary>
		/// Retrieve the system types.
		/// </summary>
		public StringCollection SystemTypes
		{
			get { return m_systemTypes; }
		}

		/// <summary>
		/// Retrieve the data types.
		/// </summary>
		public StringCollection ClassTypes
		{
			get { return m_classTypes; }
		}

		/// <summary>
		/// Get the systems supported for a given data class.
		/// </summary>
		public StringCollection GetSystemsForClass(String classType)
		{
			// Returns null for a class with no providers, not an empty collection.
			return (StringCollection) m_classToSystem[classType];
		}

		/// <summary>
		/// Find a provider definition by id.
		/// </summary>
		public ProviderDefinition this[String id]
		{
			// Returns null for an unknown id. Callers rely on this instead of an exception.
			get { return (ProviderDefinition) m_providers[id]; }
		}

		/// <summary>
		/// This is the live collection of values, not a copy.
		/// </summary>
		public ICollection AllProviders
		{
			get { return m_providers.Values; }
		}

		/// <summary>
		/// Find provider definitions for a given system type.
		/// </summary>
		public IList GetProvidersForSystem(String systemType, String classType)
		{
			IList result = new ArrayList();

			foreach (ProviderDefinition pd in m_providers.Values)
			{
				if (pd.Desc.SystemType == systemType && pd.Desc.ClassType == classType)
					result.Add(pd.Desc);
			}

			return result;
		}
		#endregion
	}
}
