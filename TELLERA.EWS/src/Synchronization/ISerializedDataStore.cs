namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// A place that keeps one serialized text, such as an attachment's content id.
    /// </summary>
    public interface ISerializedDataStore
    {
        string GetSerializedData();
        void SetSerializedData(string serializedData);
    }
}
