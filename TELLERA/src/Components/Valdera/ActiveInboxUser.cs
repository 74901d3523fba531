/*
 * Wraps one primary email address in a read-only object that is set once, at construction.
 */
namespace TELLERA.Components.Valdera
{
    public class ActiveInboxUser
    {
        private string m_primaryEmailAddress;

        public ActiveInboxUser(string primaryEmailAddress)
        {
            m_primaryEmailAddress = primaryEmailAddress;
        }

        public string PrimaryEmailAddress
        {
            get { return m_primaryEmailAddress; }
        }
    }
}
