/*
 * Creates a table on the given connection, told whether the database is new.
 */
namespace TELLERA.Components.Database
{
    public interface ITableCreator
    {
        bool CreateTable(SqlCeConnectionWrapper connection, bool dbCreated);
    }
}
