using TELLERA.ReadinessLib;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// State of one group's status icon: running, or done with the group's worst result level.
    /// </summary>
    public class ReadinessCheckStatus
    {
        public bool Running { get; set; }
        public TestResult.Level TestResultLevel { get; set; }
    }
}
