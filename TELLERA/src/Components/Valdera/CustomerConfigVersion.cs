/*
 * Pairs a customer ID and a configuration version, both fixed at construction, with an array of
 * active inbox users that the property setter can replace later.
 */
namespace TELLERA.Components.Valdera
{
    public class CustomerConfigVersion
    {
        private int m_customerID;
        private int m_version;
        private ActiveInboxUser[] m_activeInboxUsers;

        public CustomerConfigVersion(int custID, int version, ActiveInboxUser[] activeInboxUsers)
        {
            m_customerID = custID;
            m_version = version;
            m_activeInboxUsers = activeInboxUsers;
        }

        public int CustomerID
        {
            get { return m_customerID; }
        }

        public int Version
        {
            get { return m_version; }
        }

        public ActiveInboxUser[] ActiveInboxUsers
        {
            get { return m_activeInboxUsers; }
            // The array reference is stored as given, so a caller that keeps the array shares it
            // with this object.
            set { m_activeInboxUsers = value; }
        }
    }
}
