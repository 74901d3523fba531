/*
 * Each message class maps a type code to a payload and back: a constructor taking RawMessage
 * parses the payload, and toRawMessage builds the payload for sending. Strings are read at byte
 * offsets with RawMessage.ReadString and written with RawMessage.StringToBytes.
 */
using System;


# region valderaCustomerIdRequest
namespace SinkMessaging.ValderaMessages
{
  /// <summary>
  /// A request with an empty payload; the answer arrives as CustomerIdMessage.
  /// </summary>
  public class CustomerIdRequestMessage : AbstractValderaMessage
  {
    public const uint TYPE = 519u;

    public CustomerIdRequestMessage()
    {
    }

    /// <summary>
    /// The payload is ignored because the message carries nothing.
    /// </summary>
    public CustomerIdRequestMessage(RawMessage msg)
    {
    }

    /// <summary>
    /// One shared zero-length array serves as the payload of every request.
    /// </summary>
    private static readonly byte[] EMPTY_BYTES = new byte[0];

    public override RawMessage toRawMessage()
    {
      return new RawMessage(TYPE, EMPTY_BYTES);
    }

  }
}
#endregion

#region DiagnosticEmailMessage
namespace SinkMessaging.ValderaMessages
{
  public class DiagnosticEmailMessage : AbstractValderaMessage
  {
    public DiagnosticEmailMessage()
    {

    }

    /// <summary>
    /// Stage is read at offset 0 and the guid at the stage length plus one, so one byte is expected
    /// between the two strings. The timestamp is the local time of parsing in UTC, not a value from
    /// the payload.
    /// </summary>
    public DiagnosticEmailMessage(RawMessage msg)
    {
      byte[] buf = msg.Payload;
      m_stage = RawMessage.ReadString(buf, 0);
      this.Guid = RawMessage.ReadString(buf, this.Stage.Length + 1);
      m_timeStamp = DateTime.UtcNow;
    }

    public const uint TYPE = 517u;

    private string m_stage = "";
    private string m_guid = "";
    private DateTime m_timeStamp = DateTime.UtcNow;

    public override RawMessage toRawMessage()
    {
      byte[] stageBuf = RawMessage.StringToBytes(this.Stage);
      byte[] guidBuf = RawMessage.StringToBytes(this.Guid);
      // The payload is the two encoded strings back to back, with no separator added here.
      byte[] buf = new byte[stageBuf.Length + guidBuf.Length];
      Array.Copy(stageBuf, 0, buf, 0, stageBuf.Length);
      Array.Copy(guidBuf, 0, buf, stageBuf.Length, guidBuf.Length);

      return new RawMessage(TYPE, buf);
    }

    public string Stage
    {
      get { return this.m_stage; }
    }

    public string Guid
    {
      get { return this.m_guid; }
      set { this.m_guid = value; }
    }

    public DateTime TimeStamp
    {
      get { return this.m_timeStamp; }
    }
  }
}
#endregion

# region CustomerIdMessage
namespace SinkMessaging.ValderaMessages
{
  class CustomerIdMessage : AbstractValderaMessage
  {
    public const uint TYPE = 518u;

    public CustomerIdMessage(string customerId)
    {
      m_customerId = customerId;
    }

    /// <summary>
    /// The whole payload is one string read from offset 0.
    /// </summary>
    public CustomerIdMessage(RawMessage msg)
    {
      byte[] buf = msg.Payload;
      m_customerId = RawMessage.ReadString(buf, 0);
    }

    public override RawMessage toRawMessage()
    {
      byte[] buf = RawMessage.StringToBytes(m_customerId);
      return new RawMessage(TYPE, buf);
    }

    public string CustomerId
    {
      get { return m_customerId; }
    }

    private string m_customerId;
  }
}
#endregion
