/*
 * Lists two group categories, Distribution and Security, as an enum.
 */
namespace TELLERA.Powershell.ActiveDirectory
{
    public enum ActiveDirectoryGroupCategory
    {
        Distribution,
        Security,
    }
}
