using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TELLERA.Components.Replication;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// Shows where the VaultBox sends the archived mail from: its address and the store driver's
    /// compression folder with the number of message files waiting there for the transfer service.
    /// </summary>
    public class TransferServiceSummary : SummaryControl
    {
        private readonly Label m_lblDescription = new Label { Bounds = new Rectangle(3, 40, 460, 48) };

        public TransferServiceSummary()
        {
            BannerTitle = "Transfer Service";
            Controls.Add(m_lblDescription);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            ApplicationState state = ApplicationState.GetInstance();
            string folder = state.StoreParameters != null ? state.StoreParameters.CompressionDirectory : null;
            int waiting = folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*" + StoreDriverParameters.ZIP_FILE_NAME_SUFFIX + StoreDriverParameters.FILE_DONE_SUFFIX).Length
                : 0;
            m_lblDescription.Text = "VaultBox " + state.VaultBoxParameters.Address + "\r\n" +
                "Messages waiting for transfer in " + folder + ": " + waiting;
        }
    }
}
