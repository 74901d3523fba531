/*
 * Declares user list filter modes, a status message callback and a full or brief status type.
 */
using System.Windows.Forms;

namespace TELLERA.Recovery.UI
{
    public enum UserListFilterMode
    {
        None = 0,
        HaveMailToImport = 1,
        DontHaveMailAccount = 2
    }

    public delegate void UserListStatusChange(string msg);

    public enum UserStatusType
    {
        Full = 0,
        Brief = 1
    }
}
