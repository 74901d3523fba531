namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Kind of a meeting object (MEETING_TYPE): an update of a meeting the server already holds.
    /// </summary>
    public enum MeetingType
    {
        ServerMeetingModified = 0x10000
    }
}
