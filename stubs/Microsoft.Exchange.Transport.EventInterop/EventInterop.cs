// Stand-in for Microsoft.Exchange.Transport.EventInterop, the COM interfaces through which the
// Windows SMTP service loads a store driver and hands it mail messages. Here the host is a plain
// program (see README): MailMsg is a message held in memory, its content read from a MIME file,
// with its envelope and its numbered properties set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Exchange.Transport.EventInterop
{
    public static class ProtocolEventConstants
    {
        public const int S_OK = 0;
        public const int EXPE_S_CONSUMED = 0x00040001;
    }

    public static class Constants
    {
        public const int MAILMSG_E_PROPNOTFOUND = unchecked((int) 0x80030002);
        public const int HRFW32_ERROR_INSUFFICIENT_BUFFER = unchecked((int) 0x8007007A);
    }

    /// <summary>The SMTP virtual server that loads the driver.</summary>
    public interface ISMTPServer
    {
    }

    /// <summary>Told when the driver has finished with a batch of messages.</summary>
    public interface IMailMsgNotify
    {
        void Notify(int hrRes);
    }

    public interface IEventIsCacheable
    {
        void IsCacheable();
    }

    public interface ISMTPStoreDriver
    {
        void Init(uint dwInstance, object pBinding, object pServer, uint dwReason, out object ppStoreDriver);
        void PrepareForShutdown(uint dwReason);
        void Shutdown(uint dwReason);
        int LocalDelivery(MailMsg pMsg, uint dwRecipCount, uint[] pdwRecipIndexes, IMailMsgNotify pNotify);
        void EnumerateAndSubmitMessages(IMailMsgNotify pNotify);
    }

    public interface IMailMsgProperties
    {
        /// <summary>
        /// Copies the property into pvBuffer when cbLength is large enough; pcbLength gets its size.
        /// </summary>
        int GetProperty(uint dwPropID, uint cbLength, ref uint pcbLength, IntPtr pvBuffer);
    }

    /// <summary>One mail message: its MIME content, envelope sender and recipients and numbered properties.</summary>
    public class MailMsg : IMailMsgProperties
    {
        private readonly Dictionary<uint, byte[]> m_properties = new Dictionary<uint, byte[]>();

        public MailMsg(string mimeFile, string sender, params string[] recipients)
        {
            Content = File.ReadAllBytes(mimeFile);
            Sender = sender;
            Recipients = recipients;
        }

        public byte[] Content { get; private set; }
        public string Sender { get; private set; }
        public string[] Recipients { get; private set; }
        public uint[] RecipientFlags { get; set; }
        public int Status { get; set; }

        /// <summary>Sets a property to a null-terminated ASCII string.</summary>
        public void PutStringA(uint dwPropID, string value)
        {
            m_properties[dwPropID] = Encoding.ASCII.GetBytes(value + "\0");
        }

        public int GetProperty(uint dwPropID, uint cbLength, ref uint pcbLength, IntPtr pvBuffer)
        {
            byte[] value;
            if (!m_properties.TryGetValue(dwPropID, out value))
            {
                return Constants.MAILMSG_E_PROPNOTFOUND;
            }
            pcbLength = (uint) value.Length;
            if (cbLength < value.Length)
            {
                return Constants.HRFW32_ERROR_INSUFFICIENT_BUFFER;
            }
            Marshal.Copy(value, 0, pvBuffer, value.Length);
            return ProtocolEventConstants.S_OK;
        }
    }
}
