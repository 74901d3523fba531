using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Backend.Tests.Exchange;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Registration;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.EWS;
using TELLERA.StorageManagementUtil;
using TELLERA.StorageManagementUtil.UI;
using Xunit;

namespace Backend.Tests.StorageManagementUtil
{
    /// <summary>The storage management wizard as its start makes it, over the Exchange directory (slapd) and mailbox (EWS) providers.</summary>
    public class StorageManagementUtilTests
    {
        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Click(Form form, string text)
        {
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        [Fact]
        public void ChosenReportsRunOverTheChosenMailboxAndTheResultsAreSaved()
        {
            XDisplay.Ensure();
            // The save dialog's settings (Mono's MWFConfig) make ~/.mono at their start: removed below when it was not there before.
            string mono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono");
            bool hadMono = Directory.Exists(mono);
            const string Ann = "cn=ann,cn=recipients,ou=first administrative group,o=contoso";
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", E2KDirectoryProviderTests.Directory))
            using (var datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Contoso'>" +
                "<ManualClassification userID='7' systemID='" + Ann + "'><Policy tag='3' version='1' folder='\\Inbox' /></ManualClassification>" +
                "<StubbingPolicy policyID='2' policyName='Everything' ageThreshold='0'><User userID='7' systemID='" + Ann + "' /></StubbingPolicy></Customer></Datacenter>"))
            {
                // The Sync Manager has configured the Exchange providers, the vault box is registered; ann's mailbox holds two messages.
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "vaultboxes.xml"), "<vaultboxes><VaultBox customer='1' key='VB-1' /></vaultboxes>");
                VaultBoxParameters.SaveVaultBoxConfigurationData(new VaultBoxParameters { VBRegistration = "VB-1" });
                new LocalRegistration { Key = "1.KEY", OrgName = "Contoso" }.Save();
                Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
                ExchangeProviders.Configure(ad.Port, false);
                ExchangeStandIn.MailStore.OpenMailbox("ann@contoso.local");
                var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
                foreach (string subject in new[] { "Lunch", "Report" })
                {
                    new EmailMessage(ews) { Subject = subject, MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("Subject: " + subject + "\r\n\r\nHi\r\n")) }.Save(WellKnownFolderName.Inbox);
                }

                using (StorageManagementUtilWizard wizard = StorageManagementUtilApp.CreateWizard())
                {
                    wizard.Show();
                    Assert.Equal("Ann Lee", Find<DataGridView>(wizard, "_userGrid").Rows.Cast<DataGridViewRow>().Single().Cells[2].Value);
                    Find<CheckBox>(wizard, "_selectAllUsersCB").Checked = true;
                    Click(wizard, "Next >");
                    // Back to the users: the list is shown afresh, with Ann once.
                    Click(wizard, "< Back");
                    Assert.Single(Find<DataGridView>(wizard, "_userGrid").Rows);
                    Find<CheckBox>(wizard, "_selectAllUsersCB").Checked = true;
                    Click(wizard, "Next >");
                    Find<CheckBox>(wizard, "_allMailCB").Checked = true;
                    Find<CheckBox>(wizard, "_stubbedMailCB").Checked = true;
                    Find<CheckBox>(wizard, "_unstubbedMailCB").Checked = true;
                    Find<CheckBox>(wizard, "_classifiedMailCB").Checked = true;
                    Find<CheckBox>(wizard, "_dateRangeCB").Checked = true;
                    Click(wizard, "Next >");
                    var results = (ResultsPage)wizard.GetPage("results");
                    for (DateTime end = DateTime.Now.AddSeconds(60); results.Results == null && DateTime.Now < end; )
                    {
                        Application.DoEvents();
                    }
                    Click(wizard, "Next >");
                    string text = Find<TextBox>(wizard, "_resultsTextBox").Text;
                    Assert.Contains("Ann Lee", text);
                    Assert.Contains("Total message count: 2", text);
                    Assert.Contains("Total stored message count: 0", text);
                    Assert.Contains("Storage Policy: Everything" + Environment.NewLine + "Total not stored message count: 2", text);
                    Assert.Contains("Total messages not tagged: 2", text);
                    Assert.Contains("Total outside date range message count: 0", text);

                    // Save Results: the dialog's OK writes the file; then the wizard closes without asking again.
                    string saved = Path.Combine(ProgramRunner.NewFolder(), "results.txt");
                    Find<Control>(wizard, "_saveButton");
                    var dialog = (SaveFileDialog)typeof(ResultsPage).GetField("_saveFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(results);
                    dialog.FileName = saved;
                    typeof(ResultsPage).GetMethod("SaveFileDialogFileOk", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(results, new object[] { dialog, new System.ComponentModel.CancelEventArgs() });
                    if (!hadMono && Directory.Exists(mono) && Directory.GetFileSystemEntries(mono).Length == 0) Directory.Delete(mono);
                    Assert.Equal(text, File.ReadAllText(saved));
                    Click(wizard, "Finish");
                    Assert.False(wizard.Visible);
                }
            }
            DatacenterStandIn.ResetDatacenterClients();
        }
    }
}
