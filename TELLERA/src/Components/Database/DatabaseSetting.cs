/*
 * Carries one database's configuration: file name, directory, derived full path, size and enable
 * flags, pool and transaction settings, and the create and init scripts per table. Setting
 * DatabaseDirectory recomputes DatabaseFullPath from the current file name, so the file name has
 * to be set first. Clone goes through the copy constructor, which builds new script arrays, while
 * the static Copy shares the source's arrays.
 */
namespace TELLERA.Components.Database
{
    using System;

    public class DatabaseSetting : ICloneable
    {
        #region Fields

        private string _databaseDirectory;

        #endregion

        #region Properties

        public string DatabaseFileName { get; set; }

        public TableCreateScript[] TableCreatorScripts { get; set; }

        public TableInitScript[] TableInitScripts { get; set; }

        public string DatabaseFullPath { get; set; }

        public bool IsEnabled { get; set; }

        public int MaxSize { get; set; }

        public ConnectionPropertiesExtended ConnectionProperties { get; set; }

        public TransactionProperties TransactionProperties { get; set; }

        /// <summary>
        /// The setter passes the directory and the current DatabaseFileName to
        /// Helper.GetDatabaseFullPath, which joins them with Path.Combine and expands tokens. A
        /// null DatabaseFileName at that point makes Path.Combine throw.
        /// </summary>
        public string DatabaseDirectory 
        {
            get { return this._databaseDirectory; }
            set
            {
                this._databaseDirectory = value;
                this.DatabaseFullPath = Database.Helper.GetDatabaseFullPath(this.DatabaseDirectory, this.DatabaseFileName);
            }
        }

        /// <summary>
        /// Takes the name from the first create script only; with no scripts or a null array it
        /// returns an empty string.
        /// </summary>
        public string TableName 
        {
            get
            {
                string name = string.Empty;

                if (null != this.TableCreatorScripts && this.TableCreatorScripts.Length > 0)
                {
                    name = this.TableCreatorScripts[0].TableName;
                }

                return name;
            }
        }
        #endregion
        
        #region Methods

        #region Constructors

        public DatabaseSetting()
        {
        }

        public DatabaseSetting(DatabaseSetting src)
            : this()
        {
            this.IsEnabled = src.IsEnabled;
            this.MaxSize = src.MaxSize;
            this.ConnectionProperties = new ConnectionPropertiesExtended(src.ConnectionProperties);
            this.TransactionProperties = new TransactionProperties(src.TransactionProperties);

            // The null-or-empty checks leave the matching properties null when the source values
            // are empty.
            if (!string.IsNullOrEmpty(src.DatabaseFullPath))
            {
                this.DatabaseFullPath = string.Copy(src.DatabaseFullPath);
            }

            if (!string.IsNullOrEmpty(src.DatabaseFileName))
            {
                this.DatabaseFileName = string.Copy(src.DatabaseFileName);
            }

            if (!string.IsNullOrEmpty(src._databaseDirectory))
            {
                // The file name is already copied, so the directory setter rebuilds
                // DatabaseFullPath from it and replaces the full path copied just before.
                this.DatabaseDirectory = string.Copy(src.DatabaseDirectory);
            }

            if (null != src.TableCreatorScripts)
            {
                // A new array is made, so replacing an entry in one setting leaves the other's
                // array unchanged.
                this.TableCreatorScripts = new TableCreateScript[src.TableCreatorScripts.Length];
                src.TableCreatorScripts.CopyTo(this.TableCreatorScripts, 0);
            }

            if (null != src.TableInitScripts)
            {
                this.TableInitScripts = new TableInitScript[src.TableInitScripts.Length];
                src.TableInitScripts.CopyTo(this.TableInitScripts, 0);
            }
        }

        #endregion

        /// <summary>
        /// Returns a fresh default instance on each access, with null strings and null script
        /// arrays.
        /// </summary>
        public static DatabaseSetting Empty
        {
            get { return new DatabaseSetting(); }
        }

        public object Clone()
        {
            return new DatabaseSetting(this);
        }

        /// <summary>
        /// Arrays are shared, not copied. Because DatabaseFileName is assigned before
        /// DatabaseDirectory, the setter sees the new name, and the following DatabaseFullPath
        /// assignment then overrides the computed path with the source's.
        /// </summary>
        public static void Copy(DatabaseSetting src, DatabaseSetting dst)
        {
            dst.DatabaseFileName = src.DatabaseFileName;
            dst.DatabaseDirectory = src.DatabaseDirectory;
            dst.TableCreatorScripts = src.TableCreatorScripts;
            dst.TableInitScripts = src.TableInitScripts;
            dst.DatabaseFullPath = src.DatabaseFullPath;
            dst.IsEnabled = src.IsEnabled;
            dst.MaxSize = src.MaxSize;
            dst.ConnectionProperties = src.ConnectionProperties;
            dst.TransactionProperties = src.TransactionProperties;
        }
        #endregion
    }
}
