/*
 * Command-level error type that passes a friendly message and an optional detailed error to
 * SqlCeDatabaseException.
 */
namespace TELLERA.Components.Database {
    public class SqlCeCommandException : SqlCeDatabaseException{
        public SqlCeCommandException(string friendlyerror, string error) : base(friendlyerror, error) { }
        public SqlCeCommandException(string friendlyerror) : base(friendlyerror) { }
    }
}
