namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// The attachment properties kept with a stub and set again on the restored attachment. Each
    /// name is that of a property of the EWS attachment, read and written by reflection.
    /// </summary>
    public enum AttachmentStubbedProps
    {
        Name,
        ContentType,
        ContentId,
        ContentLocation,
        IsInline
    }
}
