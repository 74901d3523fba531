/*
 * Transport that connects to nothing and always reports itself connected. Init, Connect,
 * Disconnect and Dispose do nothing, and Send only records each file set it is given. The counter
 * and the set of sent file sets are static, so every instance, for example one per worker thread
 * in a pool, adds to the same shared total and collection.
 */
using System;
using System.Collections.Generic;

using TELLERA.Components.Replication;
using TELLERA.Components.Collections;

namespace TELLERA.Transfer
{
    public class TestTransport : ITransport
    {
        public void Init(TransferParameters parameters)
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Send(ReplicationFileSet rfs)
        {
            // The lock is static like the data it guards, so sends from different instances on
            // different threads are serialized.
            lock (m_msgDataLock)
            {
                ++m_totalTransferred;
                m_sentRfs.Add(rfs);
            }
        }

        public bool IsConnected
        {
            get 
            { 
                return true;
            }
        }

        public void Dispose()
        {
        }

        private static object m_msgDataLock = new object();
        private static Set<ReplicationFileSet> m_sentRfs = new Set<ReplicationFileSet>(new RfsComparer());
        private static long m_totalTransferred = 0;

        /// <summary>
        /// Compares file sets by index file name, ignoring case, so A.IDX and a.idx count as equal.
        /// The hash lower-cases the name first so that equal names also hash alike.
        /// </summary>
        private class RfsComparer : IEqualityComparer<ReplicationFileSet>
        {
            public bool Equals(ReplicationFileSet x, ReplicationFileSet y)
            {
                return String.Compare(x.IndexFileName, y.IndexFileName, StringComparison.CurrentCultureIgnoreCase) == 0;
            }

            public int GetHashCode(ReplicationFileSet obj)
            {
                return obj.IndexFileName.ToLower().GetHashCode();
            }
        }
    }
}
