namespace PrepareOutlookAuth
{
    /// <summary>
    /// Whether a monitored thread still has work (Active) or has finished (Inactive).
    /// </summary>
    public enum MonitoredState
    {
        Inactive,
        Active
    }
}
