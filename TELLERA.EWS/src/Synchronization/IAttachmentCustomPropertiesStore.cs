namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Named string properties kept with an attachment (AttachmentCustomPropertiesStore).
    /// </summary>
    public interface IAttachmentCustomPropertiesStore
    {
        string GetPropertyValue(string propertyName);
        void SetPropertyValue(string propertyName, string propertyValue);
    }
}
