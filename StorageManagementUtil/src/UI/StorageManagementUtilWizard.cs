using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.StorageManagementUtil.UI
{
    /// <summary>
    /// The wizard's frame: its pages (users, reports, processing, results) in order, and the Back,
    /// Next and Cancel buttons the pages enable and show.
    /// </summary>
    public class StorageManagementUtilWizard : Form
    {
        private readonly List<WizardPanelForm> _pages = new List<WizardPanelForm>();
        private readonly Dictionary<string, WizardPanelForm> _pagesByName = new Dictionary<string, WizardPanelForm>();
        private readonly Button _backButton;
        private readonly Button _nextButton;
        private readonly Button _cancelButton;
        private int _current = -1;

        public StorageManagementUtilWizard()
        {
            Text = "Storage Management Utility";
            ClientSize = new Size(760, 440);
            _backButton = AddButton("< Back", 500, (s, e) => { if (CurrentPage.Back()) ShowPrevPanel(); });
            _nextButton = AddButton("Next >", 585, (s, e) => { if (CurrentPage.Next()) ShowNextPanel(); });
            _cancelButton = AddButton("Cancel", 670, (s, e) => Close());
            AddPage("users", new SelectUsersPage());
            AddPage("reports", new ReportsToRunPage());
            AddPage("processing", new ProcessingPage());
            AddPage("results", new ResultsPage());
            Load += (s, e) => ShowPanel(0);
            // The last page's Finish (or another page's Cancel) may keep the wizard open.
            FormClosing += (s, e) => e.Cancel = _current >= 0 && !(_current == _pages.Count - 1 ? CurrentPage.Finish() : CurrentPage.Cancel());
        }

        private WizardPanelForm CurrentPage
        {
            get { return _pages[_current]; }
        }

        private Button AddButton(string text, int x, EventHandler click)
        {
            var button = new Button { Text = text, Location = new Point(x, 405), Size = new Size(80, 25) };
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        private void AddPage(string name, WizardPanelForm page)
        {
            page.Index = _pages.Count;
            page.Location = new Point(10, 10);
            page.Visible = false;
            _pages.Add(page);
            _pagesByName.Add(name, page);
            Controls.Add(page);
        }

        public WizardPanelForm GetPage(string name)
        {
            return _pagesByName[name];
        }

        public void ShowNextPanel()
        {
            ShowPanel(_current + 1);
        }

        public void ShowPrevPanel()
        {
            ShowPanel(_current - 1);
        }

        private void ShowPanel(int index)
        {
            if (_current >= 0)
            {
                CurrentPage.PageDeactivated();
                CurrentPage.Visible = false;
            }
            _current = index;
            _cancelButton.Text = _current == _pages.Count - 1 ? "Finish" : "Cancel";
            CurrentPage.Visible = true;
            CurrentPage.PageActivated();
        }

        public void EnableButtons(bool back, bool next, bool cancel)
        {
            _backButton.Enabled = back;
            _nextButton.Enabled = next;
            _cancelButton.Enabled = cancel;
        }

        public void ShowBackButton(bool visible)
        {
            _backButton.Visible = visible;
        }

        public void ShowNavigationButtons(bool visible)
        {
            _backButton.Visible = visible;
            _nextButton.Visible = visible;
        }
    }
}
