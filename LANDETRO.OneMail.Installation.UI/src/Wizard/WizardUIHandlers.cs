/*
 * Bundles the thirteen callbacks a pane uses to drive the hosting wizard's Back and Next buttons,
 * default button, online help link, elevation and forced advance. The host builds one instance and
 * passes it to each pane's base constructor.
 */
namespace LANDETRO.OneMail.Installation.UI.Wizard
{
    public class WizardUIHandlers
    {
        /// <summary>
        /// Fields are public and writable, so any holder can swap a callback after construction.
        /// </summary>
        public DisableBackHandler DisableBackMethod;
        public DisableNextHandler DisableNextMethod;
        public EnableBackHandler EnableBackMethod;
        public EnableNextHandler EnableNextMethod;
        public ForceNextHandler ForceNextMethod;
        public ShowBackHandler ShowBackMethod;
        public HideBackHandler HideBackMethod;
        public ShowNextHandler ShowNextMethod;
        public HideNextHandler HideNextMethod;
        public SetBackAsDefaultHandler SetBackAsDefaultMethod;
        public SetNextAsDefaultHandler SetNextAsDefaultMethod;
        public SetOnlineHelpHandler SetOnlineHelpMethod;
        public SetNextElevatedHandler SetNextElevatedMethod;

        /// <summary>
        /// The parameter order differs from the field order: enableNext comes before enableBack.
        /// Positional calls must follow this list. Any argument may be null, since nothing here
        /// checks it.
        /// </summary>
        public WizardUIHandlers(ForceNextHandler forceNextMethod, // Used to speed setup by skiping to next page
            DisableBackHandler disableBackMethod,
            DisableNextHandler disableNextMethod,
            EnableNextHandler enableNextMethod,
            EnableBackHandler enableBackMethod,
            ShowBackHandler showBackMethod,
            HideBackHandler hideBackMethod,
            ShowNextHandler showNextMethod,
            HideNextHandler hideNextMethod,
            SetBackAsDefaultHandler setBackAsDefaultMethod,
            SetNextAsDefaultHandler setNextAsDefaultMethod,
            SetOnlineHelpHandler setOnlineHelpMethod,
            SetNextElevatedHandler setNextElevatedMethod)
        {
            this.ForceNextMethod = forceNextMethod;
            this.DisableBackMethod = disableBackMethod;
            this.DisableNextMethod = disableNextMethod;
            this.EnableNextMethod = enableNextMethod;
            this.EnableBackMethod = enableBackMethod;
            this.ShowBackMethod = showBackMethod;
            this.HideBackMethod = hideBackMethod;
            this.ShowNextMethod = showNextMethod;
            this.HideNextMethod = hideNextMethod;
            this.SetBackAsDefaultMethod = setBackAsDefaultMethod;
            this.SetNextAsDefaultMethod = setNextAsDefaultMethod;
            this.SetOnlineHelpMethod = setOnlineHelpMethod;
            this.SetNextElevatedMethod = setNextElevatedMethod;
        }
    }
}
