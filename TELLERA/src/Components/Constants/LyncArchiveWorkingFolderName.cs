/*
 * Holds four folder-name strings as compile-time constants, so other assemblies get the values
 * copied in and must be rebuilt when one changes.
 */
namespace TELLERA.Components.Constants
{
    public class LyncArchiveWorkingFolderName
    {
        public const string LyncOnPremisePersistentChatFolderName = "OnPremisePChat";
        public const string LyncOnPremiseArchiveFolderName = "SQLLyncArchive";
        public const string ExchangeOnPremiseArchiveFolderName = "ExchangeLyncArchive";
        public const string TransformFailedFolderName = "TransformFailed";
    }
}
