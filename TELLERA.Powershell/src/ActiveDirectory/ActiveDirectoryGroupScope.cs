/*
 * Lists three group scopes, DomainLocal, Global and Universal, as an enum.
 */
namespace TELLERA.Powershell.ActiveDirectory
{
    public enum ActiveDirectoryGroupScope
    {
        DomainLocal,
        Global,
        Universal
    }
}
