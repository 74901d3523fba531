/*
 * Lists two authentication choices, Negotiate and Basic, as an enum.
 */
namespace TELLERA.Powershell.ActiveDirectory
{
    public enum ActiveDirectoryAuthenticationType
    {
        Negotiate,
        Basic
    }
}
