using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELLERA.Components.Replication;
using TELLERA.Transfer;
using Xunit;

namespace Backend.Tests.Transfer
{
    public class TransferTests
    {
        /// <summary>The transfer service's queue as the pool sees it: file sets claimed one at a time, each released with its result.</summary>
        private class FolderQueue : IFileQueue
        {
            private readonly Queue<ReplicationFileSet> m_waiting;
            public readonly List<Tuple<string, bool>> Released = new List<Tuple<string, bool>>();

            public FolderQueue(IEnumerable<ReplicationFileSet> sets)
            {
                m_waiting = new Queue<ReplicationFileSet>(sets);
            }

            public ReplicationFileSet ClaimFileSet()
            {
                lock (this) return m_waiting.Count > 0 ? m_waiting.Dequeue() : null;
            }

            public void ReleaseFileSetClaim(ReplicationFileSet rfs, bool isSuccessful)
            {
                lock (this) Released.Add(Tuple.Create(Path.GetFileName(rfs.IndexFileName), isSuccessful));
            }

            public int Count { get { lock (this) return m_waiting.Count; } }
        }

        /// <summary>A transport whose first send fails, as a dropped connection does.</summary>
        public class FailingOnceTransport : TestTransport, ITransport
        {
            private static int s_sends;

            public new void Send(ReplicationFileSet rfs)
            {
                if (System.Threading.Interlocked.Increment(ref s_sends) == 1) throw new IOException("connection reset");
                base.Send(rfs);
            }
        }

        private static List<ReplicationFileSet> MakeSets(int count)
        {
            string folder = ProgramRunner.NewFolder();
            var sets = new List<ReplicationFileSet>();
            for (int i = 0; i < count; i++)
            {
                string index = Path.Combine(folder, "msg" + i + ".idx");
                string data = Path.Combine(folder, "msg" + i + ".enc");
                File.WriteAllText(index, "index " + i);
                File.WriteAllBytes(data, new byte[100]);
                sets.Add(new ReplicationFileSet(index, data));
            }
            return sets;
        }

        private static FolderQueue Transfer(Type transport, int sets, int threads)
        {
            var queue = new FolderQueue(MakeSets(sets));
            using (var pool = new TransferTheadPool(threads))
            {
                pool.Start(queue, transport, new TransferParameters(), new BandwidthManager(TimeSpan.FromMinutes(1), 0));
                for (int i = 0; i < 100 && queue.Released.Count < sets; i++) System.Threading.Thread.Sleep(50);
            }
            return queue;
        }

        [Fact]
        public void WorkersSendEveryQueuedFileSetOnceAndReleaseItAsSent()
        {
            FolderQueue queue = Transfer(typeof(TestTransport), 5, 2);

            Assert.Equal(0, queue.Count);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => "msg" + i + ".idx"), queue.Released.Select(r => r.Item1).OrderBy(n => n));
            Assert.All(queue.Released, r => Assert.True(r.Item2));
        }

        [Fact]
        public void AFailedSendReleasesItsFileSetAsNotSentAndTheWorkerGoesOn()
        {
            FolderQueue queue = Transfer(typeof(FailingOnceTransport), 3, 1);

            Assert.Equal(new[] { Tuple.Create("msg0.idx", false), Tuple.Create("msg1.idx", true), Tuple.Create("msg2.idx", true) }, queue.Released);
        }
    }
}
