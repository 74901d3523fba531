/*
 * Fills a ComboBox on a background thread while a progress dialog is shown, in two ways.
 * PopulateDBNamesDlg asks BESDatabase.GetDatabaseNames for the databases of one server and
 * instance. PopulateInstanceNames discovers instance names by sending one UDP datagram to the SQL
 * Server Browser port and parsing the reply in an asynchronous receive callback, which sets Done
 * for the polling loop that waits up to about five seconds. The default instance is listed as
 * "<Default>", which PopulateDBNamesDlg turns back into null. Both dialogs close themselves with
 * DialogResult.Yes in a finally block, whether or not the lookup worked.
 */
using System;
using System.Data;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Text;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.BB
{
    /// <summary>
    /// Lists the databases of one SQL Server instance into BoxToPopulate and preselects "besmgmt"
    /// when it is present.
    /// </summary>
    public class PopulateDBNamesDlg : PopulateComboBox
    {
        //Data Members
        string m_instanceName = null;
        string m_serverName = null;

        /*
            Constructor
        */
        public PopulateDBNamesDlg(string serverName, String instanceName, ComboBox cb, String displayText) :
            base(cb, displayText)
        {
            // "<Default>" is the label PopulateInstanceNames gives the default instance, so it is
            // stored as null and GetDatabaseNames receives no instance name for it.
            m_instanceName = "<Default>".Equals(instanceName) ? null : instanceName;
            m_serverName = serverName;
        }

        /// <summary>
        /// Starts populateListThread on a background thread, which does all the work and closes the
        /// dialog itself.
        /// </summary>
        public override void populateList_start()
        {
            s_logger.Debug("Starting the PopulateDatabaseNames thread.");
            Thread progressThread = new Thread(populateListThread);            
            progressThread.IsBackground = true;
            progressThread.Name = "Populate DB Names Thread";
            progressThread.Start();
        }

        public override void populateListThread()
        {
            this.BringToFront();
            try
            {
                int DBIndex = -1;
                s_logger.Debug("Attempting to get tables for " + m_serverName + "  " + m_instanceName);
                String[] DBnames = BESDatabase.GetDatabaseNames(m_serverName, m_instanceName);
                for (int i = 0; i < DBnames.Length; i++)
                {
                    // The percentage is taken before item i is added, so four names give 0, 25, 50
                    // and 75, and the finally block sets 100.
                    int progress_percent = (i * 100) / DBnames.Length;
                    DataProgress.Value = progress_percent;
                    DataProgress.Refresh();
                    string currentDBName = DBnames[i];
                    // DBIndex ends as the index of the last added name, so it stays -1 only when
                    // no names came back.
                    DBIndex = BoxToPopulate.Items.Add(currentDBName);
                    // The comparison is case-insensitive, so "BESMgmt" is preselected too, and the
                    // last match wins.
                    if (DBnames[i].ToLower().Equals("besmgmt"))
                        BoxToPopulate.SelectedIndex = DBIndex;
                }
                if (DBIndex == -1)
                    BoxToPopulate.SelectedIndex = 0;                
            }
            catch(Exception ex)
            {
                // Any failure, including one thrown by GetDatabaseNames, ends here and is reported
                // to the user with a message box.
                s_logger.Warn("Unexpected error in PopulateDBNamesDlg",ex);
                //Couldn't connect
                string tmpInstanceName = (m_instanceName==null || m_instanceName.Length==0) ? "<Default>" : m_instanceName;
                MessageBox.Show("Unable to determine the database names that exist on the " + tmpInstanceName + " instance, on server " + m_serverName + ".  Are you sure the database has been configured for network access?", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and on error alike: progress goes to 100, DialogResult is set to
                // Yes and the dialog closes, so the result alone does not tell success from
                // failure.
                DataProgress.Value = 100;
                DialogResult = DialogResult.Yes;
                Close();
                this.Refresh();
            }
        }//populateListThread
        
    }//PopulateDBNamesDlg

    /// <summary>
    /// Finds the SQL Server instances on a server by querying the SQL Server Browser over UDP and
    /// lists them in BoxToPopulate.
    /// </summary>
    public class PopulateInstanceNames : PopulateComboBox
    {
        //Constants
        
        static int SQL_SERVER_BROWSER_PORT = 1434;
        
        //Data Members
        String m_serverName = null;
        /// <summary>
        /// Receive buffer for the single reply; OnReceive decodes the text from it.
        /// </summary>
        byte[] m_recbuf = new byte[64000];

        /// <summary>
        /// Static, so every instance shares it; populateListThread replaces it with a new socket on
        /// each run, and OnReceive ends the receive on whichever socket is current.
        /// </summary>
        static Socket m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        /// <summary>
        /// Passed by ref to BeginReceiveFrom, so this shared endpoint is overwritten with the
        /// sender's address.
        /// </summary>
        static EndPoint m_EPresponse = new IPEndPoint(0, SQL_SERVER_BROWSER_PORT);

        /*
         * Constructor
         */
        public PopulateInstanceNames(String serverName, ComboBox cb, String displayText) : 
            base(cb, displayText)
        {
            m_serverName = serverName;
        }

        public override void populateList_start()
        {
            s_logger.Debug("Starting the populateInstanceNames thread.");
            Thread progressThread = new Thread(populateListThread);
            progressThread.IsBackground = true;
            progressThread.Name = "Populate DB Instances Thread";
            progressThread.Start();
        }
       
        /// <summary>
        /// Receive callback: decodes the reply into alternating key and value tokens, adds each
        /// instance name and sets Done so the wait loop can stop.
        /// </summary>
        private void OnReceive(IAsyncResult ar) 
        { 
            try 
            {
                EndPoint tmpEp = new IPEndPoint(0, SQL_SERVER_BROWSER_PORT);
                // bytes is the full reply length; the first three bytes are skipped when the text
                // is decoded.
                int bytes = m_socket.EndReceiveFrom(ar, ref tmpEp);
                // Each record ends in ";;", which would otherwise split into an empty token and
                // shift the key/value pairing; replacing it with "\n;" keeps the last value of a
                // record as "value\n" and the next key in step.
                string[] tokens = Encoding.ASCII.GetString(m_recbuf, 3, bytes - 3).Replace(";;", "\n;").Split(new char[]{';'});
                s_logger.Debug("The SQL instance response is: " + Encoding.ASCII.GetString(m_recbuf, 3, bytes-3));

                /*
                * parse the instance names, ignoring version & tcp data for now
                */

                bool expectValue = false;
                // Set when the key just seen is "InstanceName", so only the value that follows it
                // is added to the list.
                bool keyWasInstanceName = false;
                int tmpIndex = -1;
                foreach (string tok in tokens)
                {
                    if (expectValue == true) // Gets the instance name
                    {
                        // The instance named MSSQLSERVER, compared case-insensitively, is added as
                        // "<Default>" and selected; any other name is added as it stands.
                        if (keyWasInstanceName == true && !"MSSQLSERVER".Equals(tok.ToUpper())) 
                            BoxToPopulate.Items.Add(tok);
                        else if (keyWasInstanceName == true && "MSSQLSERVER".Equals(tok.ToUpper()))
                        {
                            tmpIndex = BoxToPopulate.Items.Add("<Default>");
                            BoxToPopulate.SelectedIndex = tmpIndex;
                        }
                        // Cleared after every value so that only the single value after an
                        // InstanceName key is taken.
                        keyWasInstanceName = false;//Skip tcpkey below
                    }
                    else if (tok != "" && tok.ToLower().Equals("instancename")) 
                        keyWasInstanceName = true;                   


                    // Toggles on every token, empty ones included, so tokens alternate key, value,
                    // key, value.
                    expectValue = !expectValue;
                }
                // An empty list after parsing means no instance name was found, and the user is
                // warned.
                if (BoxToPopulate.Items.Count == 0)
                {
                    s_logger.Debug("Unable to detect a database instance on " + m_serverName);
                    MessageBox.Show("Unable to detect BES server on " + m_serverName + ".", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // When no default instance was found, the first listed item is selected instead.
                if(tmpIndex == -1)
                    BoxToPopulate.SelectedIndex = 0;
            }
            catch(Exception ex)
            {
                s_logger.Warn("Unexpected exception in PopulateInstanceNames::OnReceive",ex);
                s_logger.Warn("Unable to detect BES server on " + m_serverName + ".");
                BadConnectionPopup();
            }
            // Set after both success and failure, so the wait loop in populateListThread stops
            // early either way.
            Done = true;
        }
        
        /// <summary>
        /// The steps run in order: create the socket, bind it, post the receive, send the request,
        /// then poll until OnReceive sets Done, the user cancels or about five seconds pass. Each
        /// step advances the progress bar and checks for cancel.
        /// </summary>
        public override void populateListThread()
        {
            this.BringToFront();
            m_socket = null;
            try
            {
                //Open up the datagram socket
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp); 
                DataProgress.PerformStep();
                if (Cancelled())
                {
                    s_logger.Debug("The cancel button was pressed for PopulateInstanceNames");
                    DataProgress.Value = 101;
                    return;
                }

                //Bind ourselves to the port
                m_socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                DataProgress.PerformStep();
                if (Cancelled())
                {
                    s_logger.Debug("The cancel button was pressed for PopulateInstanceNames");
                    DataProgress.Value = 101;
                    return;
                }

                //Start receiving the datagram
                m_socket.BeginReceiveFrom(m_recbuf, 0, m_recbuf.GetLength(0), SocketFlags.None, ref m_EPresponse, new AsyncCallback(this.OnReceive), null);
                DataProgress.PerformStep();
                if (Cancelled())
                {
                    s_logger.Debug("The cancel button was pressed for PopulateInstanceNames");
                    DataProgress.Value = 101;
                    return;
                }

                //Send out the request for the datagram
                string host;
                int port;
                // The server name may carry a port; if it cannot be parsed the method returns, and
                // the finally block still closes the dialog with Yes.
                bool isParsed = StringUtils.ParseHostWithPort(m_serverName, out host, out port);
                if (!isParsed) 
                {
                    return;
                }
                // A one-byte request, sent to SQL_SERVER_BROWSER_PORT whatever port was parsed
                // from the server name.
                byte[] sendbuf = new byte[1] { 0x02 };

                //default port
                m_socket.SendTo(sendbuf, new IPEndPoint(Array.Find(Dns.GetHostEntry(host).AddressList, delegate(IPAddress a) { return a.AddressFamily == AddressFamily.InterNetwork; }), SQL_SERVER_BROWSER_PORT));
                DataProgress.PerformStep();
                if (Cancelled())
                {
                    s_logger.Debug("The cancel button was pressed for PopulateInstanceNames");
                    DataProgress.Value = 101;
                    return;
                }

                // Polls every 500 ms; for example, after 2 seconds the bar shows 40 percent.
                DateTime timedProgress = DateTime.Now;    
                int timeToWait = 5; //seconds
                for(int i = 0; i < timeToWait && !Done; )
                {
                    if (Cancelled())
                    {
                        s_logger.Debug("The cancel button was pressed for PopulateInstanceNames");
                        DataProgress.Value = 101;
                        break;
                    }
                    i = DateTime.Now.Subtract(timedProgress).Seconds;
                    int percent = (i * 100) / timeToWait;
                    DataProgress.Value = percent;
                    DataProgress.Refresh();
                    i = DateTime.Now.Subtract(timedProgress).Seconds;
                    //Check for timeout;
                    if ( i>timeToWait)
                        break;
                    Thread.Sleep(500);
                }
                // Closes the socket after waiting; the early returns for cancel or an unparsable
                // name skip this line.
                m_socket.Close();
            }
            catch(Exception ex)
            {
                s_logger.Warn("Unexpected exception in PopulateInstanceNames::OnReceive",ex);
                BadConnectionPopup();
            }
            finally
            {
                // Runs on every path, early returns included, closing the dialog with
                // DialogResult.Yes.
                DialogResult = DialogResult.Yes;
                Close();
                this.Refresh();
            }
        }//populateListThread
        private void BadConnectionPopup()
        {
            MessageBox.Show("Unable to determine database instances on server " + m_serverName + 
                ".\nThe server may be inaccessible or SQL Server Browser isn't running.  In that case you may\nmanually enter the instance names", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

    }//PopulateInstanceNames
    
}//namespace TELLERA.Components.Synchronization.BB
