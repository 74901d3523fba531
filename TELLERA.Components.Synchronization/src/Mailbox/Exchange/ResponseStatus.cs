namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// The attendee's answer to a meeting (RESPONSE_STATUS).
    /// </summary>
    public enum ResponseStatus
    {
        NotResponded = 5
    }
}
