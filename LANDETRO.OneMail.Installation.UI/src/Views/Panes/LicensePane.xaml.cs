/*
 * Wizard pane that shows the end-user licence agreement. When initialised, it sets the shared Back
 * and Next buttons through the base pane's Fire calls. It then loads an RTF resource built into
 * this assembly into the rich text box. A missing resource or any load error is swallowed and
 * leaves the box empty. A hyperlink in the agreement opens its target through explorer.exe.
 */
using System;
using LANDETRO.OneMail.Installation.UI.Wizard;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Interaction logic for LicensePane.xaml
    /// </summary>
    public partial class LicensePane : WizardPane, IWizardPane
    {
        /// <summary>
        /// Pack-style relative resource path; {0} takes the assembly's simple name, so renaming the
        /// assembly or moving Data/EULA.rtf breaks the lookup silently.
        /// </summary>
        internal string EulaResourceUriFormat = @"/{0};component/Data/EULA.rtf";

        /// <summary>
        /// Skips InitializeComponent, so the XAML-named fields such as EulaRichTextBox stay null
        /// with this constructor.
        /// </summary>
        public LicensePane()
        { }

        [ExcludeFromCodeCoverage]
        public LicensePane(WizardUIHandlers wizardUIHandlers): base(wizardUIHandlers)
        {
            InitializeComponent();
        }

        [ExcludeFromCodeCoverage]
        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            // Back is shown, enabled and made the default, while Next is hidden.
            FireShowBack();
            FireEnableBack();
            FireSetBackAsDefault();
            FireHideNext();
            FireSetOnlineHelp(new Uri("http://help.vendor.example/?pageid=oneconnect_help#cshid=install"));

            // Set the EULA text
            try
            {
                // The assembly's simple name, without version, culture or key token, fills the
                // component part of the path.
                var eulaResourceUrl = string.Format(this.EulaResourceUriFormat, Assembly.GetExecutingAssembly().GetName().Name);
                Stream eulaResourceStream;
                // On false, the method returns with nothing loaded and raises no error.
                if (!this.TryGetResourceStream(eulaResourceUrl, out eulaResourceStream))
                    return;

                // Disposing the resource stream once the RTF has been read into the document.
                using (eulaResourceStream)
                {
                    // The range spans the whole document, so Load replaces any existing content
                    // instead of appending.
                    var textRange = new TextRange(this.EulaRichTextBox.Document.ContentStart, this.EulaRichTextBox.Document.ContentEnd);
                    textRange.Load(eulaResourceStream, DataFormats.Rtf);
                }                                
            }
            catch (Exception)
            {/* not a problem. */}
        }

        /// <summary>
        /// Always returns true, so this pane never holds the wizard back.
        /// </summary>
        public bool NextAction()
        {
            return true;
        }

        /// <summary>
        /// A null resource info or any exception from the lookup yields false with a null stream. A
        /// true result hands ownership of the stream to the caller.
        /// </summary>
        private bool TryGetResourceStream(string url, out Stream stream)
        {
            stream = null;
            try
            {
                var resourceInfo = Application.GetResourceStream(new Uri(url, UriKind.Relative));
                if (resourceInfo != null)
                {
                    stream = resourceInfo.Stream;
                    return true;
                }
            }
            catch
            {/* not a problem */}

            return false;
        }

        [ExcludeFromCodeCoverage]
        private void Hyperlink_MouseLeftButtonUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Hyperlink hyperlink = (Hyperlink)sender;
            // The URI is wrapped in quotes so that characters such as spaces or ampersands reach
            // explorer.exe as one argument.
            System.Diagnostics.Process.Start("explorer.exe", $"\"{hyperlink.NavigateUri.ToString()}\"");
        }

    }
}
