/*
 * Serializable wrapper around a list of UserAuthData, with the list persisted as content.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Serialization;

namespace TELLERA.SyncManager.Core
{
    [Serializable]
    public class UserAuthSet
    {
        private List<UserAuthData> m_userAuthList;

        public UserAuthSet()
        {
            m_userAuthList = new List<UserAuthData>();
        }
        public UserAuthSet(List<UserAuthData> userAuthData)
        {
            // The given list is stored as it is, so AddUserAuth also changes the caller's list; a
            // null argument makes AddUserAuth throw.
            m_userAuthList = userAuthData;
        }

        [SerializerPersistence(SerializerPersistenceMode.Content)]
        public List<UserAuthData> UserAuthList
        {
            get
            {
                return m_userAuthList;
            }
            set
            {
                m_userAuthList = value;
            }
        }

        public void AddUserAuth(UserAuthData userData)
        {
            m_userAuthList.Add(userData);
        }
    }
}
