/*
 * Writes placeholder temp files in place of fetched message attachments. Callers add identifiers
 * to AttachmentIds first; RequestAttachmentFiles then writes one temp file per identifier holding
 * its StorageId and returns a map from each identifier's Hash to that file's path.
 */
namespace TELLERA.Harvester.HarvesterCore.MessageMatch {
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// We don't actually want to request a msg attachment when running tests.
    /// </summary>
    public class TestMessageAttachmentRequester {
        private string m_serverAuthority;
        private string m_registrationKey;

        public TestMessageAttachmentRequester(string serverAuthority, string registrationKey) {
            m_serverAuthority = serverAuthority;
            m_registrationKey = registrationKey;
        }

        public ICollection<MessageAttachmentIdentifier> AttachmentIds {
            get { return m_attachmentIds; }
        }
        private ICollection<MessageAttachmentIdentifier> m_attachmentIds = new List<MessageAttachmentIdentifier>();

        /// <summary>
        /// The result depends only on the current contents of AttachmentIds, so an empty collection
        /// yields an empty dictionary.
        /// </summary>
        public IDictionary<string, string> RequestAttachmentFiles(long id) {
            Dictionary<string, string> attachmentLocations = new Dictionary<string, string>();
            foreach(MessageAttachmentIdentifier identifier in m_attachmentIds) {
                // Path.GetTempFileName creates the file on disk; nothing here deletes it, so the
                // returned paths are the caller's to clean up.
                string fileLocation = Path.GetTempFileName();
                File.WriteAllText(fileLocation, "TestContents. StorageId=" + identifier.StorageId);
                // Dictionary.Add throws ArgumentException if two identifiers share a Hash.
                attachmentLocations.Add(identifier.Hash, fileLocation);
            }
            return attachmentLocations;
        }
    }
}
