/*
 * Callbacks that receive a transfer entity when it is scheduled, before its transfer and after it.
 */
namespace TELLERA.Transfer
{
    public interface INotifyTransferEvent
    {
        void ScheduledForTransfer(ITransferEntity transferedEntity);

        void PreTransfer(ITransferEntity transferedEntity);

        void AfterTransfer(ITransferEntity transferedEntity);
    }
}
