/*
 * Lists four archiving policy states as an enum, with Uninitialized first.
 */
namespace TELLERA.Powershell.Lync
{
    public enum ExchangeArchivingPolicyEnum
    {
        Uninitialized,
        UseLyncArchivingPolicy,
        NoArchiving,
        ArchivingToExchange,
    }
}
