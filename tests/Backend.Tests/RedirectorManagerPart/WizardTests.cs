using System.Collections;
using System.Linq;
using System.Windows.Forms;
using RedirectorManager;
using Xunit;

namespace Backend.Tests.RedirectorManagerPart
{
    /// <summary>The wizard every action of the main form runs (here install), page by page as its user clicks.</summary>
    public class WizardTests
    {
        [Fact]
        public void InstallWizardRunsTheActionOnTheChosenServersAndSummarisesIt()
        {
            UIServer ex1 = Server("EX1", "Install", true);
            UIServer ex2 = Server("EX2", "Remove", false);
            UISite site = new UISite("First Routing Group");
            site.AddServer(ex1);
            site.AddServer(ex2);
            IList chosen = null;

            using (MainWizardForm wizard = new MainWizardForm(ACTION.INSTALL, progress =>
            {
                chosen = ((MainWizardForm) progress.Tag).ActiveServerList;
                progress.UpdateProgress("Installing the Redirector Sink on EX1");
            }))
            {
                wizard.ServerList = new ArrayList { site };
                wizard.Show();
                Pump();
                Assert.Equal("Redirector Sink Install Wizard", wizard.Text);

                Click(wizard, "Next >");
                Assert.False(Button(wizard, "Next >").Enabled);
                Click(wizard, "Add All");
                Click(wizard, "Next >");
                Click(wizard, "Next >");
                Assert.Equal(new object[] { "Install on EX1" }, Find<ListBox>(wizard, "lst_Actions").Items.Cast<object>());
                Click(wizard, "Next >");

                Assert.Equal(new[] { ex1 }, chosen.Cast<UIServer>());
                Assert.Equal(new object[] { "Installing the Redirector Sink on EX1" }, Find<ListBox>(wizard, "lst_Summary").Items.Cast<object>());
                Assert.True(Button(wizard, "Finish").Enabled);
            }
        }

        private static UIServer Server(string name, string action, bool isChecked)
        {
            return new UIServer(name, "version 6.5 service pack 2", name) { IsEnabled = true, Action = action, IsChecked = isChecked };
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
            }
        }

        private static void Click(Form wizard, string text)
        {
            Button(wizard, text).PerformClick();
            Pump();
        }

        private static Button Button(Control parent, string text)
        {
            return All(parent).OfType<Button>().First(b => b.Text == text && b.Visible);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return All(parent).OfType<T>().First(c => c.Name == name);
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
