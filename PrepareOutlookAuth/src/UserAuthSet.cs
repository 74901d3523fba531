using System;
using System.Collections.Generic;
using TELLERA.Components.Serialization;

namespace PrepareOutlookAuth
{
    [Serializable()]
    public class UserAuthSet
    {
        private List<UserAuthData> m_userAuthList;

        public UserAuthSet() { m_userAuthList = new List<UserAuthData>(); }

        /// <summary>
        /// The list is stored as given, not copied, so the caller's later changes show here; a null
        /// list makes AddUserAuth throw.
        /// </summary>
        public UserAuthSet(List<UserAuthData> userAuthData) { m_userAuthList = userAuthData; }

        /// <summary>
        /// An array of UserAuthData objects.  Only support nearline mode, which allows for arrays of arbitrary size
        /// </summary>
        [SerializerPersistenceAttribute(SerializerPersistenceMode.Content)]
        public List<UserAuthData> UserAuthList { get { return m_userAuthList; } set { m_userAuthList = value; } }

        /// <summary>
        /// add a new set of user auth data for further processing
        /// </summary>
        /// <param name="userData"></param>
        public void AddUserAuth(UserAuthData userData)
        {
            // No duplicate check; the same record can be added twice.
            m_userAuthList.Add(userData);
        }
    }
}
