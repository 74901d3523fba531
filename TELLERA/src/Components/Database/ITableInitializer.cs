/*
 * Initializes a table on the given connection, told whether that table is new.
 */
namespace TELLERA.Components.Database
{
    public interface ITableInitializer
    {
        bool InitializeTable(SqlCeConnectionWrapper connection, bool tableCreated);
    }
}
