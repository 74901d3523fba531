/*
 * Declares the catalog of synchronization providers. It lists system and class types, enumerates
 * providers matching both, and fetches a provider or its description by id, or one compatible with
 * a given SyncType. Each provider's ProviderConfig is created, loaded, validated, saved and
 * deleted by that same provider id.
 */
namespace TELLERA.Components.Synchronization
{
    using System.Collections;
    using System.Collections.Specialized;

    /// <summary>
    /// Enumerates, creates and configures the synchronization providers.
    /// </summary>
    public interface IProviderManager
    {
        StringCollection EnumSystemTypes();
        StringCollection EnumSystemTypes(string classType);
        StringCollection EnumClassTypes();
        IEnumerable EnumSyncProviders(string systemType, string classType);
        ISyncProvider GetProvider(string providerId);
        ProviderDesc GetProviderDesc(string providerId);
        IList EnumConfiguredProviders();
        ISyncProvider GetCompatibleProvider(string providerId, SyncType syncType);
        ProviderDesc GetCompatibleProviderDesc(string providerId, SyncType syncType);
        ProviderConfig CreateProviderConfig(string providerId);
        ProviderConfig LoadProviderConfig(string providerId);
        bool SaveProviderConfig(string providerId, ProviderConfig config);
        string ValidateProviderConfig(string providerId, ProviderConfig config);
        void DeleteProviderConfig(string providerId);
    }
}
