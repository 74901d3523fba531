using log4net;
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TELLERA.Components.Database {
  public sealed class SqlHelpers {
    private static ILog Logger { get { return m_logger; } }
    private static readonly ILog m_logger = LogManager.GetLogger(typeof(SqlHelpers));

    /// <summary>
    /// The split is case-sensitive and only splits on "GO" standing alone on its own line.
    /// </summary>
    public static string[] GetCommands(string command) {
      return Array.FindAll(Regex.Split(command, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline), s => s.Length > 0);
    }

    public enum TableExistence {
      DNE = 0,
      EXISTS = 1,
      CantDetermine = 2
    };

    /// <summary>
    /// This fucntion ensures that the table doe not exist in the database
    /// </summary>
    /// <param name="db">The SqlCeConnectionWrapper which is an opened connection</param>
    /// <param name="tablename">The name to check if it exists or not</param>
    /// <returns>true: the table doesn't exist false: the table exist</returns>
    public static bool EnsureDoesNotExist(SqlCeConnectionWrapper db, string tablename) {
      bool isSucessful = false;
      TableExistence existence = TableExists(db, tablename);
      if (existence == TableExistence.DNE) {
        return true;
      }
      return isSucessful;
    }

    /// <summary>
    /// This function checks whether a particular table exist in the database or not
    /// </summary>
    /// <param name="db">The SqlCeConnectionWrapper which is an opened connection</param>
    /// <param name="tablename">The name to check if it exists or not</param>
    /// <returns>
    /// TableExistence.EXIST:  If the table exist in the database
    /// TableExistance.DNE  : If the table doesn't exist in the database
    /// TableExistance.CantDetermine: If unable to determine the existance of the table in the database
    /// </returns>
    public static TableExistence TableExists(SqlCeConnectionWrapper db, string tablename) {
      TableExistence existence = TableExistence.CantDetermine;
      try {
        using (QueryCommand query = new QueryCommand(db)) {
          string sqlcmd = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TABLE_NAME";
          using (SqlCeDataReader reader = query.Execute(sqlcmd,
new SqlCeParameter("@TABLE_NAME", tablename))) {
            while (reader.Read()) {
              string name = reader.GetString(0);
              // Compares again without regard to case so that a name differing only in case still
              // counts as existing.
              int comparison = String.Compare(name, tablename, StringComparison.CurrentCultureIgnoreCase);
              if (comparison == 0) {
                existence = TableExistence.EXISTS;
                break;
              }
            }

            reader.Close();
          }
          // Reached only when the query ran and matched nothing, so an empty result counts as DNE.
          if (existence != TableExistence.EXISTS) {
            existence = TableExistence.DNE;
          }
        }
      } catch (SqlCeException e) {
        Logger.Error("SqlCeDatabaseCommand.ExecuteNonQuery encoutered an exception.", e);
      } catch (Exception e) {
        Logger.Error("ExecuteNonQuery encoutered an exception.", e);
      }
      return existence;
    }
    /// <summary>
    /// Truncates a table in the sqlce database
    /// </summary>
    /// <param name="database">database whose table is truncated</param>
    /// <returns>true if successful, otherwise false</returns>
    public static bool TruncateTable(SqlCeDatabase database) {
      var isSuccessful = false;
      try {
        using (TransactedNonQueryCommand query = new TransactedNonQueryCommand(database.Connection)) {
          isSuccessful = query.Execute(string.Format("DELETE {0}", database.DatabaseSetting.TableName));
        }
      } catch (SqlCeException e) {
        Logger.Error("SyncDBBase.Truncate has encounted an SqlCeException", e);
      } catch (Exception e) {
        Logger.Error("SyncDBBase.Truncate has encounted an Exception", e);
      }
      return isSuccessful;
    }

    /// <summary>
    /// Removes the database file itself. This fails and returns false if the file is still open,
    /// and returns true for a file that is already missing.
    /// </summary>
    public static bool DeleteDatabase(SqlCeDatabase database) {
      bool isSuccessful = false;
      try {
        if (database.IsEnabled) {
          File.Delete(database.DatabasePath);
          isSuccessful = true;
        } else {
          Logger.Info(string.Format("SqlHelpers.DeleteDatabase will fail because database {0} is not enabled", database.DatabasePath));
        }
      } catch (Exception e) {
        Logger.Error("SyncDBBase.DeleteDatabase has encounted an exception", e);
      }
      return isSuccessful;
    }

    public enum DatabaseExistanceInsurance {
      Failed = 0,
      Exists = 1,
      DatabaseCreated = 2,
    }
    /// <summary>
    /// This function insures the database existance on the filesystem and
    /// creates one if it does not exist.
    /// </summary>
    /// <param name="connection">SqlCe database connection string</param>
    /// <returns></returns>
    public static DatabaseExistanceInsurance EnsureDatabaseExistance(string connection, DatabaseSetting setting) {
      // Stays Failed when the path is null or empty, since neither branch runs.
      DatabaseExistanceInsurance insurange = DatabaseExistanceInsurance.Failed;
      try {
        if (!string.IsNullOrEmpty(setting.DatabaseFullPath)) {
          if (!File.Exists(setting.DatabaseFullPath)) {
            string dirpath = Path.GetDirectoryName(setting.DatabaseFullPath);
            if (false == Directory.Exists(dirpath)) {
              Logger.Info("SqlCeDatabase.EnsureDatabaseExistance failed to create directory:" + dirpath);
              DirectoryInfo info = Directory.CreateDirectory(dirpath);
              if (null == info) {
                Logger.Error("SqlCeDatabase.EnsureDatabaseExistance failed to create directory:" + dirpath);
              }
            }
            // CreateDatabase throws if the file already exists. The catch below treats that as
            // Exists when another process created it in the meantime.
            using (SqlCeEngine engine = new SqlCeEngine(connection)) {
              engine.CreateDatabase();
              insurange = DatabaseExistanceInsurance.DatabaseCreated;
            }
          } else {
            insurange = DatabaseExistanceInsurance.Exists;
          }
        }
      } catch (SqlCeException x) {
        if (File.Exists(setting.DatabaseFullPath)) {
          insurange = DatabaseExistanceInsurance.Exists;
          Logger.Info("SqlCeDatabase.EnsureDatabaseExistance was unable to create database but some other entity did:\r\n");
        } else {
          Logger.Error("SqlCeDatabase.EnsureDatabaseExistance encountered an exception:\r\n", x);
        }
      } catch (Exception x) {
        Logger.Error("SqlCeDatabase.EnsureDatabaseExistance encountered an exception:\r\n", x);
      }
      return insurange;
    }

    /// <summary>
    /// This function reads table settings from the DatabaseSetting which was created
    /// by specifing the xml file. This function creates a table if there doesn't exist
    /// one. Adds specified columns if there doesn't exist one.
    /// </summary>
    /// <param name="connection">an sqlce connection string</param>
    /// <param name="setting">DatabaseSetting created by specifying the xml file</param>
    /// <returns>true: if sucessful false: otherwise</returns>
    public static bool PrepareTables(string connection, DatabaseSetting setting, bool databaseCreated) {
      bool isSuccessful = false;
      try {
        using (SqlCeConnectionWrapper db = SqlCeConnectionWrapper.CreateConnection(setting)) {
          db.Open();
          TablesPreparer preparer = new TablesPreparer(setting);
          preparer.PrepareTables(db, databaseCreated);
        }
        isSuccessful = true;
      } catch (Exception e) {
        Logger.Error("SqlHelpers.PrepareTables encountered an exception:\r\n", e);
      }
      return isSuccessful;
    }

    // Function to create the connection string from the settings specified in xml
    public static string GetConnectionString(DatabaseSetting setting) {
      string connection = null;
      try {
        if (string.IsNullOrEmpty(setting.DatabaseFullPath) == false) {
          connection = String.Format("Data Source = '{0}'", setting.DatabaseFullPath);
          // If the maximum database size is defined in the xml file add it to the connection string
          if (setting.MaxSize > 0) {
            connection = String.Format("{0};Max Database Size={1}", connection, setting.MaxSize);
          }
          if (setting.TransactionProperties.UseTransaction) {
            if (setting.TransactionProperties.UseDeferredTransaction) {
              // Zero counts as valid, while negative values leave the provider default in place.
              if (setting.TransactionProperties.TransactionFlushInterval >= 0) {
                connection = String.Format("{0};flush interval={1}", connection, setting.TransactionProperties.TransactionFlushInterval);
              }
            }
            if (setting.TransactionProperties.UseTransactionLockTimeout) {
              if (setting.TransactionProperties.TransactionLockTimeout >= 0) {
                connection = String.Format("{0};default lock timeout={1}", connection, setting.TransactionProperties.TransactionLockTimeout);
              }
            }
          }
        }
      } catch (SqlCeException e) {
        Logger.Error("SqlHelpers.GetConnectionString encountered an SqlCeException", e);
      } catch (Exception e) {
        Logger.Error("SqlHelpers.GetConnectionString encountered an exception", e);
      }
      return connection;
    }
    /// <summary>
    /// This function gets a basic connection string for a sqlcedatabase
    /// </summary>
    /// <param name="filefullPath">the path to the database</param>
    /// <returns></returns>
    public static string GetConnectionString(string filefullPath) {
      string connection = null;
      try {
        // The path is not escaped, so a single quote in it ends the quoted value early.
        connection = String.Format("Data Source = '{0}';", filefullPath);
      } catch (Exception e) {
        Logger.Error("GetConnectionString", e);
      }
      return connection;
    }

    /// <summary>
    /// This function verifies the existence of the database on the filesystem
    /// </summary>
    /// <param name="connection">Sqlce database connection string</param>
    /// <returns>
    ///     Failed: The database could not be verified
    ///     Existed: Already exists
    /// </returns>
    public static DatabaseExistanceInsurance TestDatabase(string connection) {
      DatabaseExistanceInsurance insurance = DatabaseExistanceInsurance.Failed;
      try {
        using (SqlCeEngine engine = new SqlCeEngine(connection)) {
          if (engine.Verify(VerifyOption.Default)) {
            insurance = DatabaseExistanceInsurance.Exists;
          }
        }
      } catch (Exception e) {
        Logger.Error("SqlHelpers.TestDatabase encountered an exception:\r\n", e);
      }
      return insurance;
    }

  }

}
