using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using log4net;
using SinkMessaging;
using SinkMessaging.WCF;

namespace MessageServer
{
    /// <summary>
    /// A message server for the VALDERA program
    /// </summary>
    public class MessageServer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageServer"/> class.
        /// </summary>
        /// <param name="port">The port.</param>
        public MessageServer(int port)
        {
            // The delegate is created once and reused for every BeginAccept instead of being
            // allocated per accept.
            m_acceptCallbackObj = acceptCallback;
            m_port = port;
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public Int32 Port
        {
            get { return m_port; }
            set
            {
                // The port is bound in Start, so changing it afterwards would have no effect.
                if (m_isStarted) throw new ApplicationException("Server already started");
                m_port = value;
            }
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public virtual void Start()
        {
            if (m_isStarted) return;
            // The web service is started first; its failures are only logged and do not stop the
            // socket listener.
            StartWebService();
            m_listenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_listenerSocket.Bind(new IPEndPoint(IPAddress.Any, m_port));
            m_listenerSocket.Listen(numberOfConnections);
            // Accepting is asynchronous; each callback queues the next accept.
            m_listenerSocket.BeginAccept(m_acceptCallbackObj, null);
            m_isStarted = true;
        }



        /// <summary>
        /// Starts the web service.
        /// </summary>
        private void StartWebService()
        {
            try
            {
                if (m_webServiceHost != null)
                {
                    s_logger.Debug("Old web service existed, closing it out before attempting to restart");
                    // A host left from an earlier start is closed first so the new one can take
                    // the same port.
                    StopWebService();
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to stop the old web service listener", e);
                // If the old host cannot be closed, no new one is opened.
                return;
            }

            try
            {
                BasicHttpBinding binding1 = new BasicHttpBinding();
                binding1.Name = "binding1";
                binding1.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                binding1.Security.Mode = BasicHttpSecurityMode.None;
            
                List<Uri> uriList = new List<Uri>();
                List<Uri> uriListQuery = new List<Uri>();

                // Both addresses use the local host name and the fixed web service port, under the
                // same base path.
                Uri uri = new Uri(string.Format("http://{0}:{1}/valdera", Dns.GetHostName(), PORT_WEB_SERVICE));
                uriList.Add(uri);

                Uri uriQuery = new Uri(string.Format("http://{0}:{1}/valdera/query", Dns.GetHostName(), PORT_WEB_SERVICE));
                uriListQuery.Add(uriQuery);

                Type serviceType = typeof (QueryVALDERAServiceType);

                m_webServiceHost = new ServiceHost(serviceType, uriList.ToArray());

                //add the endpoint for each host name
                foreach (Uri newUri in uriList)
                {
                    m_webServiceHost.AddServiceEndpoint(typeof (IQueryVALDERA), binding1, newUri);
                }

                //Add default behavior to server along with WSDL information
                ServiceMetadataBehavior smb = new ServiceMetadataBehavior();
                // Enables the WSDL to be fetched by HTTP GET at the base address plus "?wsdl".
                smb.HttpGetEnabled = true;
                m_webServiceHost.Description.Behaviors.Add(smb);

                //add the endpoint for the WSDL
                foreach (Uri newUri in uriListQuery)
                {
                    m_webServiceHost.AddServiceEndpoint(typeof (IQueryVALDERA), new BasicHttpBinding(), newUri);
                }

                m_webServiceHost.Open();

                //write the agents and WSDLs to the log
                foreach (Uri newUri in uriList)
                {
                    s_logger.Debug("Listening for Web Service connections at " + newUri);
                    s_logger.Debug("WSDL available at: " + newUri + "?wsdl");
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to start the web service listener", e);
            }
        }

        /// <summary>
        /// Stops the web service.
        /// </summary>
        private void StopWebService()
        {
            if (m_webServiceHost != null)
            {
                s_logger.Debug("Stopping VALDERA web service.");
                m_webServiceHost.Close();
                m_webServiceHost = null;
            }
        }

        /// <summary>
        /// acceptCallback
        /// </summary>
        /// <param name="result">result</param>
        private void acceptCallback(IAsyncResult result)
        {
            MessageClient newClient = null;

            try
            {
                newClient = new MessageClient(this, m_listenerSocket.EndAccept(result));
                // The next accept is queued before the connect handler runs so a slow or failing
                // handler does not stop new connections.
                m_listenerSocket.BeginAccept(m_acceptCallbackObj, null);
                // The client is listed before its connect handler runs, so that a disconnect during
                // the handler takes it off again; a handler returning false rejects the client: it
                // is taken off the list and shut down.
                m_clients.Add(newClient);
                if (ClientConnected(newClient) == false)
                {
                    m_clients.Remove(newClient);
                    newClient.Shutdown();
                    return;
                }
            }
            catch (Exception)
            {
                // Any failure during setup takes the half-made client off the list and shuts it down
                // so its socket is not leaked.
                if (newClient != null)
                {
                    m_clients.Remove(newClient);
                    newClient.Shutdown();
                }
                else if (m_isStarted)
                {
                    // The accept itself failed (a connection reset during accept, no free socket)
                    // before the next one was queued: it is queued here, so the server goes on
                    // accepting. A server stopped meanwhile has closed its socket, which ends the loop.
                    Socket listener = m_listenerSocket;
                    try
                    {
                        if (listener != null) listener.BeginAccept(m_acceptCallbackObj, null);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Shutdown gracefully.
        /// </summary>
        public virtual void Stop()
        {
            if (!m_isStarted) return;
            try
            {
                // Iterates over a copy, taken under the list's lock, because Shutdown may lead to the
                // client being removed from the list during the loop.
                foreach (MessageClient client in ((ArrayList) m_clients).ToArray())
                {
                    client.Shutdown();
                }
                m_listenerSocket.Close();
                m_listenerSocket = null;
                //Stop the webservice
                StopWebService();
            }
            finally
            {
                // Marked stopped even if shutdown threw, so a later Start can run again.
                m_isStarted = false;
            }
        }

        /// <summary>
        /// Clients the connected.
        /// </summary>
        public event ClientConnectedEventHandler ClientConnected;

        /// <summary>
        /// Clients the disconnected.
        /// </summary>
        public event ClientDisconnectedEventHandler ClientDisconnected;

        /// <summary>
        /// Messages the received.
        /// </summary>
        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// Called internally by a client when it disconnects.
        /// </summary>
        /// <param name="client">client</param>
        /// <param name="error">null if the client disconnected normally, otherwise an error message</param>
        internal void OnClientDisconnect(MessageClient client, string error)
        {
            //remove client from our list of clients
            m_clients.Remove(client);
            //call shutdown externally to make sure it completes shutting down
            client.Shutdown();
            //fire the client disconnected event
            ClientDisconnected(client, error);
        }

        /// <summary>
        /// Called internally by a client when it receives a message.
        /// </summary>
        internal void OnMessageReceived(MessageClient client, RawMessage msg)
        {
            MessageReceived(client, msg);
        }

        /// <summary>
        /// Called internally by a client to report an error.
        /// </summary>
        internal void OnMessageError(MessageClient client, string error)
        {
            //no error event, just disconnect this client with the error
            Disconnect(client, error);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="msg">Message to send</param>
        public void SendMessage(MessageClient client, RawMessage msg)
        {
            // Sending is refused while the server is stopped.
            if (!m_isStarted) throw new ApplicationException("Server not started");
            client.SendMessage(msg);
        }

        /// <summary>
        /// Disconnect client, due to this server rejecting messages from it
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="error">The error.</param>
        public void Disconnect(MessageClient client, string error)
        {
            m_clients.Remove(client);
            client.Shutdown();
            ClientDisconnected(client, error);
        }

        /// <summary>
        /// Listen backlog: pending connections beyond this may be refused by the OS.
        /// </summary>
        private const int numberOfConnections = 10;
        private const int PORT_WEB_SERVICE = 8000;

        /// <summary>
        /// Synchronized: it is changed from accept callbacks and disconnect paths.
        /// </summary>
        private readonly IList m_clients = ArrayList.Synchronized(new ArrayList());
        private readonly AsyncCallback m_acceptCallbackObj;
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(MessageServer));

        private Boolean m_isStarted;
        private Socket m_listenerSocket;
        private Int32 m_port;
        // the web service host
        private ServiceHost m_webServiceHost;
    }
}
