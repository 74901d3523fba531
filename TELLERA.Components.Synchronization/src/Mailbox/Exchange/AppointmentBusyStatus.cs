namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Free/busy state of an appointment (BUSY_STATUS, INTENDED_BUSY_STATUS).
    /// </summary>
    public enum AppointmentBusyStatus
    {
        Free = 0,
        Tentative = 1,
        Busy = 2
    }
}
