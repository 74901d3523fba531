namespace TELLERA.Components.Database
{
    using log4net;
    using System.Data.SqlServerCe;
    using System;
    
#pragma warning disable 1591
    /// <summary>
    /// Holds a connection wrapper and a command. Clean releases both.
    /// </summary>
    public class SqlCommonCommand
    {
        #region Properties

        protected ILog Logger
        {
            get { return this._logger; }
        }

        private readonly ILog _logger = log4net.LogManager.GetLogger(typeof(SqlCommonCommand));
        
        /// <summary>
        /// database connection to whom the command or query will be executed
        /// </summary>
        public SqlCeConnectionWrapper Connection { get; set; }

        /// <summary>
        /// db command
        /// </summary>
        public SqlCeCommand Command { get; set; }

        #endregion
        
        #region Methods

        public SqlCommonCommand(SqlCeConnectionWrapper con)
        {
            Connection = con;
        }

        /// <summary>
        /// <para>cleans up the database connection and the sql command</para>
        /// this method should be called during an exception scenario or on 'finally' block
        /// </summary>
        public virtual void Clean()
        {
            try
            {
                if (null != Command)
                {
                    Command.Dispose();
                    Command = null;
                }
            }
            catch (Exception exception)
            {
                Logger.Error("QueryCommnad.Clean encounted an exception disposing reader:\r\n", exception);
            }

            try
            {
                if ((null != Connection) && (Connection.IsOpen))
                {
                    Connection.Close();
                    Connection = null;
                }
            }
            catch (Exception exception)
            {
                Logger.Error("QueryCommnad.Clean encounted an exception closing connection:\r\n", exception);
            }
        }
        #endregion
    }
}
