/*
 * Contract for wizard panes: a Locked flag, an initialiser, and a Next check.
 */
namespace LANDETRO.OneMail.Installation.UI.Wizard
{
    public interface IWizardPane
    {
        bool Locked { get; set; }

        void InitialiseWizardPane();

        bool NextAction();
    }
}
