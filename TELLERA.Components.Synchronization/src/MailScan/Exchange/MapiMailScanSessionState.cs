/*
 * Holds the resumable progress of a MAPI mail scan: the index of the user reached, the time of the
 * current iteration, the time of the last import, and the folders already processed. The
 * parameterless constructor starts at user 0 with an empty folder list, and Clone builds a
 * separate state through a private copy constructor. The folder collection has no setter and is
 * changed in place; StubbedMailScanSession.GetItems clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TELLERA.Components.Serialization;
using TELLERA.Utils.Collections;
using JetBrains.Annotations;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
    /// <summary>
    /// Class that maintain a Sync state of a MAPI mail scanning sync session (previous sync session).
    /// </summary>
    [Serializable]
    public sealed class MapiMailScanSessionState : IMailScanSessionState, ICloneable
    {
        /// <summary>
        /// Zero-based position of the user the scan is on; the property setter keeps it
        /// non-negative.
        /// </summary>
        private int m_currentUserIndex;
        private DateTime m_currentIterationTime;
        private DateTime m_lastImportTime;
        /// <summary>
        /// Readonly, so the same Collection instance lives as long as the object and is changed in
        /// place rather than replaced.
        /// </summary>
        private readonly Collection<MapiMailScanFolder> m_processedFolders;

        /// <summary>
        /// m_currentIterationTime is set to DateTime.MinValue, and m_lastImportTime is left at
        /// default(DateTime), which is the same value.
        /// </summary>
        public MapiMailScanSessionState()
        {
            m_currentUserIndex = 0;
            m_currentIterationTime = DateTime.MinValue;
            IList<MapiMailScanFolder> mapiMailScanFolders = Algorithms.CreateNonNullItemList<MapiMailScanFolder>();
            m_processedFolders = new Collection<MapiMailScanFolder>(mapiMailScanFolders);
        }

        /// <summary>
        /// Chains to this() first so that m_processedFolders exists before folders are added. It
        /// adds the result of each source folder's Clone, not the source's folder objects.
        /// </summary>
        private MapiMailScanSessionState([NotNull] MapiMailScanSessionState source)
            : this()
        {
            m_currentUserIndex = source.CurrentUserIndex;
            // LastImportTime is copied as well, so a clone keeps when the last import ran.
            m_lastImportTime = source.LastImportTime;
            m_currentIterationTime = source.CurrentIterationTime;
            foreach(MapiMailScanFolder mapiMailScanFolder in source.ProcessedFolders)
            {
                m_processedFolders.Add( mapiMailScanFolder.Clone() );
            }
        }

        public int CurrentUserIndex
        {
            get
            {
                return m_currentUserIndex;
            }
            set
            {
                // Zero is allowed, and no upper bound against the number of users is checked here.
                if(value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                m_currentUserIndex = value;
            }
        }

        public DateTime CurrentIterationTime
        {
            get
            {
                return m_currentIterationTime;
            }
            set
            {
                m_currentIterationTime = value;
            }
        }

        public DateTime LastImportTime
        {
            get
            {
                return m_lastImportTime;                
            }
            set
            {
                m_lastImportTime = value;
            }
        }

        /// <summary>
        /// Has no setter: callers work on this same collection, for example by calling Clear or Add
        /// on it.
        /// </summary>
        [SerializerPersistence( SerializerPersistenceMode.Hidden )]
        public Collection<MapiMailScanFolder> ProcessedFolders
        {
            get
            {
                return m_processedFolders;
            }
        }

        public MapiMailScanSessionState Clone()
        {
            return new MapiMailScanSessionState(this);
        }

        /// <summary>
        /// The explicit ICloneable implementation forwards to the typed Clone, so both paths build
        /// the state the same way.
        /// </summary>
        Object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
