/*
 * Abstract base for database exceptions that carry a user-facing message and an optional detailed
 * message. ToString prefers the friendly text, then the detail text, then the default exception
 * text.
 */
using log4net;
using System;
using System.Data.SqlServerCe;

namespace TELLERA.Components.Database {
  public abstract class SqlCeDatabaseException: ApplicationException {
    #region Member Variables
    private string friendlyerror = null;
    private string error = null;
    #endregion
    #region Constructors
    protected SqlCeDatabaseException(string friendlyerror) {
      this.friendlyerror = friendlyerror;
    }
    protected SqlCeDatabaseException(string friendlyerror, string error) {
      this.friendlyerror = friendlyerror;
      this.error = error;
    }
    #endregion
    #region Override Functions
    public override string ToString() { // Format the type to a user understandable format
      string query = "";
      // Empty strings count as missing. For example, friendlyerror "" with error "timeout" yields
      // "timeout".
      if (!string.IsNullOrEmpty(friendlyerror)) {
        query = friendlyerror;
      } else if (!string.IsNullOrEmpty(error)) {
        query = error;
      } else {
        query = base.ToString();
      }
      return query;
    }
    #endregion
  }
}
