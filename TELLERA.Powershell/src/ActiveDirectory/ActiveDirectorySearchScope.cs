/*
 * Lists three search depths, Base, OneLevel and Subtree, as an enum.
 */
namespace TELLERA.Powershell.ActiveDirectory
{
    public enum ActiveDirectorySearchScope
    {
        Base,
        OneLevel,
        Subtree
    }

}
