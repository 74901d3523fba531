/*
 * Prepares tables on the given connection, told whether the database is new.
 */
namespace TELLERA.Components.Database
{
    public interface ITablePreparer
    {
        void PrepareTables(SqlCeConnectionWrapper connection, bool databaseCreated);
    }
}
