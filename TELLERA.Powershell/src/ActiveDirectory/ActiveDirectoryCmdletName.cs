/*
 * Fixed names of the Active Directory cmdlets that the wrapper passes to ExecuteCmdlet. Each
 * getter returns the same literal on every call, so the text must match a cmdlet PowerShell can
 * resolve.
 */
namespace TELLERA.Powershell.ActiveDirectory
{
    public static class ActiveDirectoryCmdletName
    {
        public static string GetGroup {get {return "Get-ADGroup";}}
        public static string GetUser { get { return "Get-ADUser"; } }
        public static string NewGroup { get { return "New-ADGroup"; } }
        public static string NewUser { get { return "New-ADUser"; } }
        public static string RemoveGroup { get { return "Remove-ADGroup"; } }
        public static string RemoveUser { get { return "Remove-ADUser"; } } 
        public static string SetUser { get { return "Set-ADUser"; } }
        public static string SetGroup { get { return "Set-ADGroup"; } } 
    }
}
