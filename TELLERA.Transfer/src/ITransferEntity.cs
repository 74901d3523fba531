/*
 * Gives an item's index and encrypted file names and whether it exists.
 */
namespace TELLERA.Transfer
{
    public interface ITransferEntity
    {
        string IndexFileName { get; }

        string EncryptedFileName { get; }

        bool Exists { get; }
    }
}
