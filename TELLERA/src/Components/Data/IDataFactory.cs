/*
 * Turns data from an IDataReader into a new object of a reference type.
 */
namespace TELLERA.Components.Data
{
    using System.Data;

    public interface IDataFactory<TData> where TData : class
    {
        TData CreateObject(IDataReader reader);
    }
}
