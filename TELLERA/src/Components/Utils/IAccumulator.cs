namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Collects items.
    /// </summary>
    /// <typeparam name="TItem">item type.</typeparam>
    public interface IAccumulator<TItem>
    {
        /// <summary>
        /// Adds an item.
        /// </summary>
        /// <param name="item">the item.</param>
        void Add(TItem item);
    }
}
