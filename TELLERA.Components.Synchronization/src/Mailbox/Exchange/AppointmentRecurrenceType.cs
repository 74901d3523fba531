namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Values of RECURRENCE_TYPE, as AppointmentInfo.RecurrenceType writes them.
    /// </summary>
    public enum AppointmentRecurrenceType
    {
        None = 0
    }
}
