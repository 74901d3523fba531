using System;
using System.Xml;

namespace TELLERA.Components.Database
{
	/// <summary>
	/// PrimaryKey plus the string from GetData make up the stored row. SetData restores both and
	/// reports success as a bool.
	/// </summary>
	public interface DatabaseObject
	{
        /// <summary>
        /// The primary key of a DatabaseObject uniquely identifies a row
        /// in the underlying database.
        /// </summary>
        string PrimaryKey { get; set;}

        /// <summary>
        /// Xml Span of a member site in string
        /// </summary>
        /// <returns></returns>
        string GetData();

        /// <summary>
        /// Set the primary and other key of a member site in string
        /// </summary>
        /// <returns></returns>
        bool SetData(string primaryKey, string databaseValue);

    }
}
