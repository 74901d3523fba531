namespace PrepareOutlookAuth
{
    /// <summary>
    /// One call of a monitored thread's job; returns true while there is more work to do.
    /// </summary>
    public delegate bool MonitoredTask();
}
