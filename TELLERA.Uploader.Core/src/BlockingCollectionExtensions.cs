using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TELLERA.Uploader.Core
{
    /// <summary>
    /// Lets Parallel.ForEach consume a BlockingCollection: every partition takes the next item as
    /// it frees up, and blocks until an item arrives or adding is completed.
    /// </summary>
    public static class BlockingCollectionExtensions
    {
        public static Partitioner<T> GetConsumingPartitioner<T>(this BlockingCollection<T> collection)
        {
            return new ConsumingPartitioner<T>(collection);
        }

        private class ConsumingPartitioner<T> : Partitioner<T>
        {
            private readonly BlockingCollection<T> _collection;

            public ConsumingPartitioner(BlockingCollection<T> collection)
            {
                _collection = collection;
            }

            public override bool SupportsDynamicPartitions
            {
                get { return true; }
            }

            public override IList<IEnumerator<T>> GetPartitions(int partitionCount)
            {
                return Enumerable.Range(0, partitionCount).Select(i => GetDynamicPartitions().GetEnumerator()).ToList();
            }

            public override IEnumerable<T> GetDynamicPartitions()
            {
                return _collection.GetConsumingEnumerable();
            }
        }
    }
}
