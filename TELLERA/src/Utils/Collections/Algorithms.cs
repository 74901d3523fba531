using System;
using System.Collections;
using System.Collections.Generic;

namespace TELLERA.Utils.Collections
{
    public static partial class Algorithms
    {
        /// <summary>
        /// Converts a non-generic enumerable collection into a generic collection.
        /// </summary>
        /// <param name="enumerable">Collection to adapt.</param>
        /// <remarks>
        /// It is important to note that the Adapt method will cast each value and therefore will except
        /// if an invalid cast is performed.
        /// </remarks>
        public static IEnumerable<TItem> Adapt<TItem>(IEnumerable enumerable)
        {
            // The cast happens lazily during enumeration, so an invalid item throws only when it
            // is reached, not when Adapt is called.
            foreach (TItem item in enumerable)
                yield return item;
        }

        /// <summary>
        /// Converts an input enumerable of a particular type to another enumerable type by iterating
        /// the input enumerable executing the converter on each iteration.
        /// </summary>
        /// <param name="enumerable">Original collection to convert.</param>
        /// <param name="converter">A Converter to executed (or delegate pointing to a method) that accepts the
        /// input iteration value and returns a value of a different type.  The return type is the type for the
        /// output destination enumerable.</param>
        public static IEnumerable<TOutput> ConvertAll<TItem, TOutput>(IEnumerable<TItem> enumerable, Converter<TItem, TOutput> converter)
        {
            // Because this is an iterator, these null checks run on the first MoveNext, not at the
            // call site.
            if (enumerable == null)
                throw new ArgumentNullException("enumerable");

            if (converter == null)
                throw new ArgumentNullException("converter");

            foreach (TItem item in enumerable)
                yield return converter(item);
        }

        /// <summary>
        /// Converts an input enumerable of a particular type to another enumerable type by iterating
        /// the input enumerable executing the converter on each iteration.
        /// </summary>
        /// <param name="enumerable">Original collection to convert.</param>
        /// <remarks>
        /// It is important to note that the ConvertAll method will cast each value and therefore will except
        /// if an invalid cast is performed.
        /// </remarks>
        public static IEnumerable<TOutput> ConvertAll<TItem, TOutput>(IEnumerable<TItem> enumerable) where TItem : TOutput
        {
            // The constraint TItem : TOutput makes each yield an implicit upcast, so no conversion
            // can fail here.
            if (enumerable == null)
                throw new ArgumentNullException("enumerable");

            foreach (TItem item in enumerable)
                yield return item;
        }

        /// <summary>
        /// Returns an empty enumerable.
        /// </summary>
        /// <returns>an empty enumerable</returns>
        public static IEnumerable<TItem> Empty<TItem>()
        {
            // Yields nothing; each call returns a new iterator object.
            yield break;
        }

        /// <summary>
        /// Finds the first item in a collection that matches a criteria.
        /// </summary>
        /// <param name="items">Collection to find items in.</param>
        /// <param name="match">Predicate matching criteria.</param>
        /// <returns>The first item in a collection that matches a criteria.</returns>
        public static TItem Find<TItem>(IEnumerable<TItem> items, Predicate<TItem> match)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (match == null)
                throw new ArgumentNullException("match");

            // If no item matches, or the collection is empty, the default of TItem is returned,
            // which cannot be told apart from a matching item equal to that default.
            TItem value = default(TItem);

            foreach (TItem item in items)
            {
                if (match(item))
                {
                    value = item;
                    // Stops at the first match, so later items are never passed to the predicate.
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Finds all the items in a collection that matches a criteria.
        /// </summary>
        /// <param name="items">Collection to find items in.</param>
        /// <param name="match">Predicate matching criteria.</param>
        /// <returns>An enumerable of items in a collection that match a criteria.</returns>
        public static IEnumerable<TItem> FindAll<TItem>(IEnumerable<TItem> items, Predicate<TItem> match)
        {
            // Deferred like ConvertAll: argument errors surface only once enumeration starts.
            if (items == null)
                throw new ArgumentNullException("items");

            if (match == null)
                throw new ArgumentNullException("match");

            foreach (TItem item in items)
            {
                if (match(item))
                    yield return item;
            }
        }

        /// <summary>
        /// For each item in the enumerable collection it calls the action.
        /// </summary>
        /// <param name="items">Source collection.</param>
        /// <param name="action">Method to call for each item in the enumerable collection.</param>
        public static void ForEach<TItem>(this IEnumerable<TItem> items, Action<TItem> action)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (action == null)
                throw new ArgumentNullException("action");

            foreach (TItem item in items)
                action(item);
        }

        /// <summary>
        /// Batches a simple list from an enumerable.
        /// </summary>
        /// <param name="itemEnumerable">Source collection to batch.</param>
        /// <param name="batchSize">Batched list size.</param>
        /// <returns>batched list</returns>
        public static IEnumerable<IList<TItem>> RollupList<TItem>(IEnumerable<TItem> itemEnumerable, int batchSize)
        {
            // The handler throws the source's exception on to the caller; the partial batch is not
            // yielded.
            return RollupList(itemEnumerable, batchSize, delegate(Exception ex, IList<TItem> items) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw(); });
        }

        /// <summary>
        /// Batches a simple list from an enumerable.
        /// </summary>
        /// <param name="itemEnumerable">Source collection to batch.</param>
        /// <param name="batchSize">Batched list size.</param>
        /// <returns>batched list</returns>        
        public static IEnumerable<IList<TItem>> RollupList<TItem>(IEnumerable<TItem> itemEnumerable, int batchSize, CleanupHandler<IList<TItem>> cleanupHandler)
        {
            // Because this is an iterator, these checks also run only when enumeration begins; a
            // null itemEnumerable fails at GetEnumerator below.
            if (batchSize <= 0)
                throw new ArgumentOutOfRangeException("batchSize", "Batch size cannot be zero");

            if (cleanupHandler == null)
                throw new ArgumentNullException("cleanupHandler");

            List<TItem> items = new List<TItem>(batchSize);
            IEnumerator<TItem> enumerator = itemEnumerable.GetEnumerator();

            try
            {
                while (true)
                {
                    try
                    {
                        // Only MoveNext and Current are guarded; an exception thrown by the
                        // consumer while it holds a batch is not routed to the cleanup handler.
                        if (!enumerator.MoveNext())
                            break;

                        items.Add(enumerator.Current);
                    }
                    catch (Exception ex)
                    {
                        // The handler receives the partial batch collected so far, then
                        // enumeration stops without yielding it.
                        cleanupHandler(ex, items);
                        yield break;
                    }

                    if (items.Count == batchSize)
                    {
                        // A fresh list is allocated after each yield instead of clearing, so a
                        // batch the caller kept is never changed later. For 7 items and batchSize
                        // 3 this yields lists of 3, 3 and 1.
                        yield return items;

                        items = new List<TItem>(batchSize);
                    }
                }

                // Yields the final short batch; an empty source yields no batches at all.
                if (items.Count > 0)
                    yield return items;
            }
            finally
            {
                // Runs when enumeration completes, breaks early, or the caller disposes the
                // iterator.
                enumerator.Dispose();
            }
        }

        /// <summary>
        /// Disposes a collection.
        /// </summary>
        /// <param name="items">Collection to dispose.</param>
        public static void Dispose<TItem>(IEnumerable<TItem> items) where TItem : IDisposable
        {
            if (items == null)
                throw new ArgumentNullException("items");

            foreach (TItem item in items)
            {
                // Null items are skipped rather than failing.
                if (item != null)
                    item.Dispose();
            }
        }

        /// <summary>
        /// Creates a disposable scope that explicitly disposes a collection when you are done with it.
        /// </summary>
        /// <param name="items">Collection to create scope out of.</param>
        /// <example>
        /// <code>
        /// using (Algorithms.CreateDisposeScope(connectionList))
        /// {
        ///    // do something...
        /// }
        /// </code>
        /// </example>
        public static IDisposable CreateDisposeScope<TItem>(IEnumerable<TItem> items) where TItem : IDisposable
        {
            return new DisposeScope<TItem>(items);
        }

        /// <summary>
        /// Disposes the items once; later Dispose calls do nothing because the reference is
        /// cleared.
        /// </summary>
        private class DisposeScope<TItem> : IDisposable where TItem : IDisposable
        {
            private IEnumerable<TItem> m_items;

            public DisposeScope(IEnumerable<TItem> items)
            {
                m_items = items;
            }

            public void Dispose()
            {
                if (m_items != null)
                {
                    Algorithms.Dispose(m_items);
                    // Cleared only after every item was disposed; if one item throws, the
                    // reference stays and a second Dispose will run over all items again.
                    m_items = null;
                }
            }
        }

        /// <summary>
        /// Create a collection that will call for validation on item add.
        /// </summary>
        /// <param name="validator">item validator</param>
        public static ICollection<TItem> CreateValidatingCollection<TItem>(Action<TItem> validator)
        {
            return CreateValidatingCollection<List<TItem>, TItem>(validator);
        }

        /// <summary>
        /// Create a collection that will call for validation on item add.
        /// </summary>
        /// <param name="validator">item validator</param>
        public static ICollection<TItem> CreateValidatingCollection<TCollection, TItem>(Action<TItem> validator)
            where TCollection : ICollection<TItem>, new()
        {
            return CreateValidatingCollection(new TCollection(), validator);
        }

        /// <summary>
        /// Create a collection around a simple collection that will call for validation on item add.
        /// </summary>
        /// <param name="collection">inner collection</param>
        /// <param name="validator">item validator</param>
        public static ICollection<TItem> CreateValidatingCollection<TItem>(ICollection<TItem> collection, Action<TItem> validator)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            if (validator == null)
                throw new ArgumentNullException("validator");

            return new ValidatingCollection<TItem>(collection, validator);
        }

        /// <summary>
        /// Create a list that will call for validation on item add.
        /// </summary>
        /// <param name="validator">item validator</param>
        public static IList<TItem> CreateValidatingList<TItem>(Action<TItem> validator)
        {
            return CreateValidatingList<List<TItem>, TItem>(validator);
        }

        /// <summary>
        /// Create a list that will call for validation on item add.
        /// </summary>
        /// <param name="validator">item validator</param>
        public static IList<TItem> CreateValidatingList<TList, TItem>(Action<TItem> validator)
            where TList : IList<TItem>, new()
        {
            return CreateValidatingList(new TList(), validator);
        }

        /// <summary>
        /// Create a list around a simple list that will call for validation on item add.
        /// </summary>
        /// <param name="list">inner list</param>
        /// <param name="validator">item validator</param>
        public static IList<TItem> CreateValidatingList<TItem>(IList<TItem> list, Action<TItem> validator)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            if (validator == null)
                throw new ArgumentNullException("validator");

            return new ValidatingList<TItem>(list, validator);
        }

        /// <summary>
        /// Create a collection that supports no null items.
        /// </summary>
        public static ICollection<TItem> CreateNonNullItemCollection<TItem>() where TItem : class
        {
            return CreateNonNullItemCollection<List<TItem>, TItem>();
        }

        /// <summary>
        /// Create a collection that supports no null items.
        /// </summary>
        public static ICollection<TItem> CreateNonNullItemCollection<TCollection, TItem>() where TCollection : ICollection<TItem>, new() where TItem : class
        {
            TCollection collection = new TCollection();

            return CreateNonNullItemCollection(collection);
        }

        /// <summary>
        /// Wrap collection with non-null item validation.
        /// </summary>
        public static ICollection<TItem> CreateNonNullItemCollection<TItem>(ICollection<TItem> collection) where TItem : class
        {
            // Validation covers adding only; items already in the wrapped collection are not
            // checked.
            ICollection<TItem> wrapperCollection = Algorithms.CreateValidatingCollection(collection, NonNullValidator);

            return wrapperCollection;
        }

        /// <summary>
        /// Create a list that supports no null items.
        /// </summary>
        public static IList<TItem> CreateNonNullItemList<TItem>() where TItem : class
        {
            return CreateNonNullItemList<List<TItem>, TItem>();
        }

        /// <summary>
        /// Create a list that supports no null items.
        /// </summary>
        public static IList<TItem> CreateNonNullItemList<TList, TItem>() where TList : IList<TItem>, new() where TItem : class
        {
            TList list = new TList();

            return CreateNonNullItemList(list);
        }

        /// <summary>
        /// Wrap a list with non-null item validation.
        /// </summary>
        public static IList<TItem> CreateNonNullItemList<TItem>(IList<TItem> list) where TItem : class
        {
            IList<TItem> wrapperList = Algorithms.CreateValidatingList(list, NonNullValidator);

            return wrapperList;
        }

        private static void NonNullValidator<TItem>(TItem item) where TItem : class
        {
            // Used as the validator for the non-null wrappers, so Add, Insert and the indexer
            // setter throw for a null item.
            if (item == null)
                throw new ArgumentNullException("item");
        }

        /// <summary>
        /// Builds an array from a collection of items looping over each item and converting it into the
        /// output item with the converter.
        /// </summary>
        /// <param name="items">Items to convert to an array.</param>
        /// <param name="convert">Converter delegate.</param>
        /// <returns>An array based on an input collection.</returns>
        public static TOut[] BuildArray<TIn, TOut>(ICollection<TIn> items, Converter<TIn, TOut> convert)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (convert == null)
                throw new ArgumentNullException("convert");

            // Sized from Count up front; the loop assumes the enumeration yields exactly Count
            // items.
            TOut[] arrayItems = new TOut[items.Count];
            int i = 0;

            foreach (TIn item in items)
                arrayItems[i++] = convert(item);

            return arrayItems;
        }

        /// <summary>
        /// See: http://en.wikipedia.org/wiki/Fold_(higher-order_function)
        /// </summary>
        public static B FoldLeft<A,B>(IEnumerable<A> items, B zero, BinaryFunction<B, A, B> func) {
            foreach (A a in items) {
                // The accumulator is threaded left to right. Summing 1, 2, 3 from zero 0 gives
                // ((0+1)+2)+3 = 6. An empty sequence returns zero unchanged.
                zero = func(zero, a);
            }
            return zero;
        }

        public static bool IsEqual<T>(IList<T> first, IList<T> second) {
            bool firstIsNull = first == null;
            bool secondIsNull = second == null;

            // Two null lists are equal; exactly one null makes them unequal.
            if (firstIsNull) {
                if (secondIsNull) {
                    return true;
                }
            }

            if (firstIsNull || secondIsNull) {
                return false;
            }

            int count = first.Count;

            if (count != second.Count) {
                return false;
            }

            for (int i=0;i<count;i++) {
                // Compares by position using the default equality comparer, so order matters and
                // null elements are compared without throwing.
                if (!(EqualityComparer<T>.Default.Equals(first[i], second[i]))) {
                    return false;
                }
            }

            return true;
        }

    }
}
