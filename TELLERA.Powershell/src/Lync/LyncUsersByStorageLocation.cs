/*
 * Lists four user filters by storage location, with All first.
 */
namespace TELLERA.Powershell.Lync
{
    public enum LyncUsersByStorageLocation
    {
        All,
        OnPremiseSqlOnly,
        OnPremiseExchangeOnly,
        LyncOnlineOnly,
    }
}
