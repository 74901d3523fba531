namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Calendar of a meeting's dates (CALENDAR_TYPE): Exchange's default, the Gregorian one.
    /// </summary>
    public enum CalendarType
    {
        Exchange = 1
    }
}
