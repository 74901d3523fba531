/*
 * Turns objects of one fixed type into XML text and stores it by primary key through the base
 * class's raw save, then reads rows back by parsing that XML into the same type. Subclasses fix
 * the type in their constructor and wrap SaveData and GetFromDatabase with typed methods. Failures
 * are logged and surface as false or null instead of exceptions.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using log4net;

using TELLERA.Datacenter.Services;
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Database;

namespace TELLERA.Components.Database
{
    public class SyncDBObjectSerializer : SyncDBBase
    {
        /// <summary>
        /// The one type every save and load uses; an object of another type fails XML serialization
        /// and the save returns false.
        /// </summary>
        private Type DataObjectType { get; set; }

        public SyncDBObjectSerializer(DatabaseSetting setting, Type dataobjecttype)
            : base(setting)
        {
            this.DataObjectType = dataobjecttype;
        }

        /// <summary>
        /// Parses the row's raw XML into the configured type; a parse failure yields null.
        /// </summary>
        protected override object SerializeData(DataHolder data)
        {
            try
            {
                return Deserialize(data.RawDataInXml, this.DataObjectType,this.Logger);
            }
            catch (Exception ex)
            {
                Logger.Error("SyncDBObjectSerializer.SerializeData encounted an Exception", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the base reports Inserted or Updated; null arguments,
        /// serialization errors and other outcomes all give false.
        /// </summary>
        protected bool SaveData(string primaryKey, Object databaseObject)
        {
            if (databaseObject == null)
            {
                Logger.Error("databaseObject is null, not saving.");
                return false;
            }

            if (primaryKey == null)
            {
                Logger.Error("primary key is null, not saving.");
                return false;
            }

            StringWriter sw = null;
            XmlTextWriter xw = null;
            try
            {
               
                XmlSerializer serializer = new XmlSerializer(this.DataObjectType);
                sw = new StringWriter();
                xw = new XmlTextWriter(sw);
                serializer.Serialize(xw, databaseObject);
                sw.Flush();
                return IsItSuccess(this.SaveRaw(primaryKey, sw.ToString()));
              
            }
            catch (Exception e)
            {
                Logger.Error("Exception", e);
                return false;
            }
            finally
            {
                if (xw != null)
                {
                    xw.Flush();
                    xw.Close();
                }

                if (sw != null)
                {
                    sw.Close();
                }
}
        }

        protected object GetFromDatabase(string primaryKey)
        {
            if (primaryKey == null)
            {
                Logger.Error( "Primary key to get user data is null cannot retrieve user data.");
                return null;
            }

            try
            {
                string dataInXml = null;

                // A failed fetch only logs a warning; the result still depends on whatever came
                // back in dataInXml.
                if (!this.FetchData(primaryKey, out dataInXml))
                {
                    Logger.Warn("SyncDBObjectSerializer.GetFromDatabase failed" + primaryKey);
                }

                // Null or empty XML means nothing is stored under the key, so null is returned
                // without parsing.
                if (dataInXml == null || dataInXml.Length == 0)
                {
                    return null;
                }

                return Deserialize(dataInXml,  this.DataObjectType, this.Logger);
            }
            catch (Exception ex)
            {
                // Errors here are logged at debug level only and end as a null result.
                Logger.Debug("Error Occurred in database during GetFromDatabase, " + primaryKey + " : ", ex);
            }

            return null;
        }

        /// <summary>
        /// Any parse error, including a null value that StringReader rejects, is logged and returns
        /// null instead of throwing.
        /// </summary>
        private static object Deserialize(string value, Type type,log4net.ILog logger)
        {
            StringReader sr = null;
            XmlTextReader xr = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(type);
                sr = new StringReader(value);
                xr = new XmlTextReader(sr);
                // With no resolver the reader does not fetch external resources, such as DTDs,
                // referenced by the stored XML.
                xr.XmlResolver = null;
                return serializer.Deserialize(xr);
            }
            catch (Exception e)
            {
                logger.Error("SyncDBObjectSerializer.Error Deserializing Mailing list object", e);
                return null;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }

                if (xr != null)
                {
                    xr.Close();
                }
            }
        }

        /// <summary>
        /// Inserted and Updated count as success; every other value is logged with the database
        /// path and counts as failure.
        /// </summary>
        public bool IsItSuccess(TransactedNonQueryCommand.UpdateType input)
        {
            switch (input)
            {
                case TransactedNonQueryCommand.UpdateType.Updated:
                case TransactedNonQueryCommand.UpdateType.Inserted:
                    return true;
                default:
                    Logger.Debug("SyncDBObjectSerializer.IsItSuccess Occurred in SqlCe database:" + DatabasePath);
                    return false;
            }
        }


    }
}
