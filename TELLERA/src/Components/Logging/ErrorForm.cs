using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Components.Logging
{
    /// <summary>
    /// Shows an error to the user with its details, and sends it to the Datacenter's log on
    /// request. Closing the form after a fatal error ends the application.
    /// </summary>
    public class ErrorForm : Form
    {
        private readonly LoggingComponent m_logComponent;
        private readonly bool m_isFatal;
        private readonly TextBox txt_Details = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        public ErrorForm(string message, Exception exception, bool isFatal, LoggingComponent logComponent)
        {
            m_logComponent = logComponent;
            m_isFatal = isFatal;
            Text = isFatal ? "Fatal Error" : "Error";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 280);
            Label lbl_Message = new Label { Text = message, Bounds = new Rectangle(12, 12, 456, 48) };
            txt_Details.Bounds = new Rectangle(12, 64, 456, 170);
            txt_Details.Text = exception == null ? message : exception.ToString();
            Button btn_Send = new Button { Text = "Send Report", Bounds = new Rectangle(288, 244, 88, 24) };
            btn_Send.Click += btn_Send_Click;
            Button btn_Close = new Button { Text = isFatal ? "Exit" : "Close", Bounds = new Rectangle(384, 244, 84, 24), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lbl_Message, txt_Details, btn_Send, btn_Close });
            AcceptButton = btn_Close;
        }

        public ErrorForm(Exception exception, bool isFatal, LoggingComponent logComponent)
            : this(exception.Message, exception, isFatal, logComponent)
        {
        }

        public ErrorForm(string message, bool isFatal, LoggingComponent logComponent)
            : this(message, null, isFatal, logComponent)
        {
        }

        private void btn_Send_Click(object sender, EventArgs e)
        {
            try
            {
                m_logComponent.log(txt_Details.Text);
                MessageBox.Show(this, "The error report was sent.", Text);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "The error report could not be sent: " + exc.Message, Text);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (m_isFatal)
            {
                Application.Exit();
            }
        }
    }
}
