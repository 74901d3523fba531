using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace TELLERA.Components.Synchronization
{
    /**
     * This is a point of abstraction to map out a synchronization operation.
     * This abstraction can be further used to drain any provider of any type of 
     * data for an Archiver backup/restore operation. Ex: Directory, mailbox, calendar etc,.
     * It has provisions to validate its configuration.
     */
    public interface ISyncProvider : IDisposable
    {
        ProviderDesc Desc { get; }
        /// <summary>
        /// Initialize receives the manager, descriptor and configuration together, and providers
        /// are disposable after use.
        /// </summary>
        void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config);
        /// <summary>
        /// Validation returns a message string rather than throwing.
        /// </summary>
        string ValidateConfiguration(ProviderConfig config);
    }
}
