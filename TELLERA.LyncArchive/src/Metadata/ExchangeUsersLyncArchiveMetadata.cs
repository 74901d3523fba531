/*
 * Serializable container for the list of per-user Exchange archive metadata and an oldest
 * retention policy date.
 */
using System;
using System.Collections.Generic;

namespace TELLERA.LyncArchive.Metadata
{
    [Serializable]
    public class ExchangeUsersLyncArchiveMetadata
    {
        public List<ExchangeUserLyncArchiveMetadata> ListOfExchangeUsersLyncInfo
        {
            get { return _listOfExchangeUsersLyncInfo; }
            set { _listOfExchangeUsersLyncInfo = value; }
        }
        public DateTime OldestRetentionPolicy { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new instance can be added to directly; the setter can
        /// still replace it with null.
        /// </summary>
        private List<ExchangeUserLyncArchiveMetadata> _listOfExchangeUsersLyncInfo =
            new List<ExchangeUserLyncArchiveMetadata>();
    }
}
