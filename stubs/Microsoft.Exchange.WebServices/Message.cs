// Part of the EWS Managed API stand-in (see MailStore.cs): the message members a message import
// sets. Importance and sensitivity are kept under their MAPI tags (PR_IMPORTANCE, PR_SENSITIVITY),
// whose values the EWS enumerations share.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum Importance { Low, Normal, High }
    public enum Sensitivity { Normal, Personal, Private, Confidential }

    /// <summary>A request the client refuses before anything is sent to the server.</summary>
    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message) { }
    }

    public static partial class EmailMessageSchema
    {
        public static readonly PropertyDefinition From = new PropertyDefinition("From", "From", typeof(EmailAddress));
        public static readonly PropertyDefinition Sender = new PropertyDefinition("Sender", "Sender", typeof(EmailAddress));
        public static readonly PropertyDefinition CcRecipients = new PropertyDefinition("CcRecipients", "CcRecipients", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition BccRecipients = new PropertyDefinition("BccRecipients", "BccRecipients", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition ReplyTo = new PropertyDefinition("ReplyTo", "ReplyTo", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition Importance = new PropertyDefinition("Importance", ExchangeStandIn.Tags.Key(0x0017), typeof(int));
        public static readonly PropertyDefinition Sensitivity = new PropertyDefinition("Sensitivity", ExchangeStandIn.Tags.Key(0x0036), typeof(int));
    }

    public partial class EmailMessage
    {
        private EmailAddressCollection Addresses(PropertyDefinition property)
        {
            object value;
            if (!TryGetProperty(property, out value)) Set(property, value = new EmailAddressCollection());
            return (EmailAddressCollection)value;
        }

        public EmailAddress From { get { object v; return TryGetProperty(EmailMessageSchema.From, out v) ? (EmailAddress)v : null; } set { Set(EmailMessageSchema.From, value); } }
        public EmailAddress Sender { get { object v; return TryGetProperty(EmailMessageSchema.Sender, out v) ? (EmailAddress)v : null; } set { Set(EmailMessageSchema.Sender, value); } }
        public EmailAddressCollection CcRecipients { get { return Addresses(EmailMessageSchema.CcRecipients); } }
        public EmailAddressCollection BccRecipients { get { return Addresses(EmailMessageSchema.BccRecipients); } }
        public EmailAddressCollection ReplyTo { get { return Addresses(EmailMessageSchema.ReplyTo); } }
        public Importance Importance { get { object v; return TryGetProperty(EmailMessageSchema.Importance, out v) ? (Importance)Convert.ToInt32(v) : Importance.Normal; } set { Set(EmailMessageSchema.Importance, (int)value); } }
        public Sensitivity Sensitivity { get { object v; return TryGetProperty(EmailMessageSchema.Sensitivity, out v) ? (Sensitivity)Convert.ToInt32(v) : Sensitivity.Normal; } set { Set(EmailMessageSchema.Sensitivity, (int)value); } }
    }

    public partial class AttachmentCollection
    {
        /// <summary>Adds an embedded item, filled by the caller; it lives with this message object.</summary>
        public ItemAttachment<TItem> AddItemAttachment<TItem>() where TItem : Item
        {
            var attachment = new ItemAttachment<TItem> { Id = Guid.NewGuid().ToString("N"), Item = (TItem)Activator.CreateInstance(typeof(TItem), _owner.Service) };
            List.Add(attachment);
            return attachment;
        }
    }
}
