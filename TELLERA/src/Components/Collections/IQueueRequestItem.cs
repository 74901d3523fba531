namespace TELLERA.Components.Collections
{
    /// <summary>
    /// An item that a QueueProcessor queues for its request handlers.
    /// </summary>
    public interface IQueueRequestItem
    {
    }
}
