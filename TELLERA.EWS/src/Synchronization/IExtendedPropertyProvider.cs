using Microsoft.Exchange.WebServices.Data;
using TELLERA.EWS.Synchronization;

namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Gives the custom properties kept with an attachment of a message (EwsMailMessage).
    /// </summary>
    public interface IExtendedPropertyProvider
    {
        IAttachmentCustomPropertiesStore GetAttachmentCustomPropertiesStore(Attachment attachment);
    }
}
