namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Colour label of an appointment (APPOINTMENT_COLOR); None is no label.
    /// </summary>
    public enum AppointmentColor
    {
        None = 0
    }
}
