/*
 * Stores records as UTF-8 XML blobs keyed by SystemID in the table named by the setting.
 * Enumeration hands an EnumeratedQueryCommand a callback that decodes each row into a DataHolder
 * and passes it through the overridable SerializeData. FetchData reads a record: the string
 * overload checks IsEnabled and decodes what the byte overload loads. SaveRaw writes a record: the
 * string overload encodes, then the byte overload builds select-count, update and insert commands
 * and leaves the choice to TransactedNonQueryCommand.Update. Failures are logged and returned as
 * null, false or Failed rather than thrown.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Data;

namespace TELLERA.Components.Database {
  public class SyncDBBase: ConnectionPooledDatabase, IEnumerable {
    public SyncDBBase(DatabaseSetting setting): base(setting) {
      // Runs once per instance, after the base constructor has stored the setting.
      TableScript.RunAutoTableNameFetcher(setting.TableCreatorScripts);
    }

    #region ENUMERATION
    /// <summary>
    /// A null or empty key array selects every row. Otherwise the IN list comes from
    /// QueryBuilder.BuildInClauseParameter. Returns null, not an empty enumerator, when the
    /// database is disabled or setup throws.
    /// </summary>
    public IEnumerator GetEnumerator(string[] primarkeys) {
      try {
        if (base.IsEnabled) {
          string sql = null;
          if (primarkeys == null || primarkeys.Length == 0) {
            sql = string.Format("SELECT SystemID,RawDataInXML FROM {0}", this.DatabaseSetting.TableName);
          } else {
            sql = string.Format("SELECT SystemID,RawDataInXML FROM {0} WHERE SystemID IN ({1})", this.DatabaseSetting.TableName, QueryBuilder.BuildInClauseParameter(primarkeys));
          }
          // Column order must stay SystemID then RawDataInXML, because OnParseDataForEnumerator
          // reads them by ordinals 0 and 1.
          return new EnumeratedQueryCommand(this.Connection, new EnumeratedQueryCommand.ParseDataCallBack(OnParseDataForEnumerator), sql, new SqlCeParameter[0]);
        } else {
          Logger.Info(string.Format("SyncDBBase.GetEnumerator will fail because database {0} is not enabled", DatabasePath));
        }
      } catch (Exception e) {
        Logger.Error("SyncDBBase.GetEnumerator encounted an exception", e);
      }
      return null;
    }

    /// <summary>
    /// Enumerates the whole table.
    /// </summary>
    public IEnumerator GetEnumerator() {
      return GetEnumerator(null);
    }

    /// <summary>
    /// Returns null for a row whose blob is empty, whose blob is read short, or when reading
    /// throws.
    /// </summary>
    private object OnParseDataForEnumerator(SqlCeDataReader reader) {
      try {
        string rawxmldata = null;
        string systemid = reader.GetString(0);
        // A null buffer makes GetBytes return the field length, which sizes the array read next.
        long rawdatalen = reader.GetBytes(1, 0, null, 0, 0);
        if (rawdatalen > 0) {
          byte[] rawdata = new byte[rawdatalen];
          long bytesRead = reader.GetBytes(1, 0, rawdata, 0, (int)rawdatalen);
          if (bytesRead == rawdatalen) {
            rawxmldata = Encoding.UTF8.GetString(rawdata);
            DataHolder holder = new DataHolder(systemid, rawxmldata);
            return SerializeData(holder);
          }
        } else {
          Logger.Debug("SyncDBBase.OnParseDataForEnumerator rawdatainxml was null");
        }
      } catch (SqlCeException e) {
        Logger.Error("SyncDBBase.OnParseDataForEnumerator has encountered an SqlCeException", e);
      } catch (Exception e) {
        Logger.Error("SyncDBBase.OnParseDataForEnumerator has encountered an Exception", e);
      }
      return null;
    }
    #endregion

    #region VIRTUAL FUNCTIONS
    // All class these functions can be overridden if desired by the subclasses
    protected virtual object SerializeData(DataHolder data) {
      // The default passes the DataHolder through unchanged as the enumerated item. Subclasses may
      // return another object.
      return data;
    }

    /// <summary>
    /// Takes the first matching row whose blob is non-empty and fully read. The loop stops once
    /// that succeeds. The out array can be allocated even when a short read makes the method return
    /// false. This overload does not check IsEnabled.
    /// </summary>
    protected virtual bool FetchData(string systemid, out byte[] rRawXmlData) {
      bool isSuccessful = false;
      rRawXmlData = null;
      try {
        using (QueryCommand query = new QueryCommand(this.Connection)) {
          string sqlcmd = string.Format("SELECT RawDataInXML FROM {0} WHERE SystemID=@SystemID", this.DatabaseSetting.TableName);
          using (SqlCeDataReader reader = query.Execute(sqlcmd, new SqlCeParameter("@SystemID", systemid))) {
            while (!isSuccessful && reader.Read()) {
              long rawdatalen = reader.GetBytes(0, 0, null, 0, 0);
              if (rawdatalen > 0) {
                rRawXmlData = new byte[rawdatalen];
                // Only logs. For example, a 10000-byte blob writes a debug line and a 5000-byte
                // one does not.
                if (rawdatalen > 8000) {
                  Logger.Debug("Loading big message sizeof:" + rawdatalen.ToString());
                }
                long bytesRead = reader.GetBytes(0, 0, rRawXmlData, 0, (int)rawdatalen);
                if (bytesRead == rawdatalen) {
                  isSuccessful = true;
                }
              }
            }
            reader.Close();
          }
        }
      } catch (SqlCeException e) {
        Logger.Error("SyncDBBase.FetchData2 has encounted an SqlCeException", e);
      } catch (Exception e) {
        Logger.Error("SyncDBBase.FetchData2 has encounted an Exception", e);
      }
      return isSuccessful;
    }

    /// <summary>
    /// Decodes as UTF-8, the same encoding SaveRaw uses to write.
    /// </summary>
    protected virtual bool FetchData(string systemid, out string rawxmldata) {
      bool isSuccessful = false;
      rawxmldata = null;
      try {
        if (base.IsEnabled) {
          byte[] rawdata;
          if (FetchData(systemid, out rawdata)) {
            rawxmldata = Encoding.UTF8.GetString(rawdata);
            isSuccessful = true;
          }
        } else {
          Logger.Info(string.Format("SyncDBBase.FetchData1 will fail because database {0} is not enabled", DatabasePath));
        }
      } catch (Exception e) {
        Logger.Error("SyncDBBase.FetchData1 has encounted an Exception", e);
      }
      return isSuccessful;
    }

    /// <summary>
    /// Encodes with UTF-8 so FetchData and enumeration can decode it back to the same text.
    /// </summary>
    protected virtual TransactedNonQueryCommand.UpdateType SaveRaw(string systemid, string rawxmldata) {
      TransactedNonQueryCommand.UpdateType updatetype = TransactedNonQueryCommand.UpdateType.Failed;
      try {
        if (base.IsEnabled) {
          byte[] rawxmldatainbytes = Encoding.UTF8.GetBytes(rawxmldata);
          updatetype = SaveRaw(systemid, rawxmldatainbytes);
        } else {
          Logger.Info(string.Format("SyncDBBase.SaveRaw will fail because database {0} is not enabled", DatabasePath));
        }
      } catch (Exception e) {
        Logger.Error("SyncDBBase.Save1 has encounted an Exception", e);
      }
      return updatetype;
    }

    /// <summary>
    /// Update-or-insert. The select counts rows with this SystemID, and
    /// TransactedNonQueryCommand.Update uses the three commands to pick and run the write. Every
    /// write stamps DataVersion as "1.0". This overload does not check IsEnabled.
    /// </summary>
    protected virtual TransactedNonQueryCommand.UpdateType SaveRaw(string systemid, byte[] rawxmldata) {
      TransactedNonQueryCommand.UpdateType type = TransactedNonQueryCommand.UpdateType.Failed;
      try {
        string selectsql = string.Format("SELECT COUNT(SystemID) FROM {0} WHERE SystemID=@SystemID", this.DatabaseSetting.TableName);
        string updatesql = string.Format("UPDATE {0} SET SystemID=@SystemID,RawDataInXML=@RawDataInXML,DataVersion=@DataVersion WHERE SystemID=@SystemID", this.DatabaseSetting.TableName);
        string insertsql = string.Format("INSERT INTO {0} (SystemID,RawDataInXML,DataVersion) VALUES(@SystemID,@RawDataInXML,@DataVersion)", this.DatabaseSetting.TableName);

        SqlCeCommand selectcmd = new SqlCeCommand();
        selectcmd.CommandType = CommandType.Text;
        selectcmd.CommandText = selectsql;
        selectcmd.Parameters.AddWithValue("@SystemID", systemid);

        SqlCeCommand updatecmd = new SqlCeCommand();
        updatecmd.CommandType = CommandType.Text;
        updatecmd.CommandText = updatesql;
        updatecmd.Parameters.AddWithValue("@SystemID", systemid);
        // The Image parameter is sized to the blob. For example, 12000 bytes declares size 12000.
        SqlCeParameter updatecmdparam = new SqlCeParameter("@RawDataInXML", SqlDbType.Image, rawxmldata.Length);
        updatecmdparam.Value = rawxmldata;
        updatecmd.Parameters.Add(updatecmdparam);
        updatecmd.Parameters.AddWithValue("@DataVersion", new Version(1, 0).ToString());

        SqlCeCommand insertcmd = new SqlCeCommand();
        insertcmd.CommandType = CommandType.Text;
        insertcmd.CommandText = insertsql;
        insertcmd.Parameters.AddWithValue("@SystemID", systemid);
        // The insert gets its own parameter object, carrying the same bytes as the update's.
        SqlCeParameter insertcmdparam = new SqlCeParameter("@RawDataInXML", SqlDbType.Image, rawxmldata.Length);
        insertcmdparam.Value = rawxmldata;
        insertcmd.Parameters.Add(insertcmdparam);
        insertcmd.Parameters.AddWithValue("@DataVersion", new Version(1, 0).ToString());
        Logger.Debug("SyncDBBase.saving rawdata sizeof: " + rawxmldata.Length);
        using (TransactedNonQueryCommand query = new TransactedNonQueryCommand(this.Connection)) {
          type = query.Update(selectcmd, updatecmd, insertcmd);
        }
      } catch (SqlCeException e) {
        Logger.Error("SyncDBBase.Save2 has encounted an SqlCeException", e);
      } catch (Exception e) {
        Logger.Error("SyncDBBase.Save2 has encounted an Exception", e);
      }
      return type;
    }

    #endregion

    #region PUBLIC VIRTUAL FUNCTIONS
    /// <summary>
    /// Deletes every row of this table through SqlHelpers.TruncateTable, which issues a DELETE in a
    /// transacted command.
    /// </summary>
    public virtual bool Truncate() {
      if (base.IsEnabled) {
        return SqlHelpers.TruncateTable(this);
      }
      Logger.Info(string.Format("SyncDBBase.Truncate will fail because database {0} is not enabled", DatabasePath));
      return false;
    }
    #endregion

    /// <summary>
    /// A value type, so each copy holds its own references to the id and the XML text.
    /// </summary>
    protected struct DataHolder: IDisposable {
      private string systemid;
      private string rawdatainxml;

      public DataHolder(string systemid, string rawdatainxml) {
        this.systemid = systemid;
        this.rawdatainxml = rawdatainxml;
      }

      public string SystemID {
        get { return systemid; }
      }

      public string RawDataInXml {
        get { return rawdatainxml; }
      }

      /// <summary>
      /// Clears the fields only in this copy. Copies already handed out keep their values. The
      /// fields are cleared only when systemid is non-null.
      /// </summary>
      public void Dispose() {
        if (systemid != null) {
          systemid = null;
          rawdatainxml = null;
        }
      }
    }
  }
}
