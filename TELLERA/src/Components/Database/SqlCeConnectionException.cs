/*
 * Connection-level error type that passes a friendly message and an optional detailed error to
 * SqlCeDatabaseException.
 */
namespace TELLERA.Components.Database {
    public class SqlCeConnectionException : SqlCeDatabaseException {
        public SqlCeConnectionException(string friendlyerror, string error) : base(friendlyerror, error) { }
        public SqlCeConnectionException(string friendlyerror) : base(friendlyerror) { }
    }
}
