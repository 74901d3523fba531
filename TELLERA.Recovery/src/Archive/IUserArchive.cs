using System;
using System.Collections.Generic;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// One user's archive (or one chunk of it) downloaded from the archive image: its messages by
    /// folder, each extracted to a file for the import and removed after it.
    /// </summary>
    public interface IUserArchive : IDisposable
    {
        /// <summary>True when the downloaded archive could not be read whole.</summary>
        bool HasErrors { get; }

        /// <summary>The messages kept under the folder, by their names in the archive.</summary>
        IList<string> GetMessages(string folderName);

        /// <summary>Writes the message to a file and returns its path.</summary>
        string ExtractMessage(string message);

        void RemoveExtractedMessage(string fileName);

        /// <summary>The id of the user's next chunk, or null/empty after the last one.</summary>
        string NextChunkId();
    }
}
