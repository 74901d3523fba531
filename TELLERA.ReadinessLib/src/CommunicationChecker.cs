/*
 * Network probes for the readiness tests: a TCP connect attempt, a check that a local port can be
 * bound, and an HTTP(S) probe of the server. The HTTP probe turns off automatic redirects and
 * judges success from the redirect it receives, retrying once over HTTPS when a plain HTTP probe
 * is sent to HTTPS. The host/port overload only builds the URI and delegates. Connection failures
 * come back as false.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using log4net;

namespace TELLERA.ReadinessLib
{
    public static class CommunicationChecker
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(EnvironmentChecker));

        /// <summary>
        /// Returns true only when Connect completes without throwing; a refused connection or an
        /// unresolvable host gives false. The socket is IPv4 TCP.
        /// </summary>
        public static bool CanSocketConnect(string host, int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            bool result = true;
            try
            {
                socket.Connect(host, port);
                if (socket.Connected)
                    socket.Disconnect(false);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Starts and at once stops a listener on all IPv4 interfaces; a SocketException, such as
        /// when another process already holds the port, gives false, while other exceptions, such
        /// as for a port outside 0 to 65535, propagate.
        /// </summary>
        public static bool TestPortBind(int port)
        {
            int p = port;
            var address = IPAddress.Parse("0.0.0.0");
            try
            {
                var listener = new TcpListener(address, p);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }

        }

        public static bool CanCommunicateWithTELLERAServer(Uri uri, bool printProxyInfo = true)
        {
            bool secure;
            // Any scheme other than http or https throws; secure decides further down whether an
            // HTTPS retry is allowed.
            switch (uri.Scheme.ToLower())
            {
                case "http":
                    secure = false;
                    break;
                case "https":
                    secure = true;
                    break;
                default:
                    throw new Exception("Unexpected Uri scheme");
            }

            var wr = (HttpWebRequest)WebRequest.Create(uri.AbsoluteUri);

            wr.Credentials = CredentialCache.DefaultCredentials;
            // Redirects are not followed, so the 302 and its Location header can be inspected.
            wr.AllowAutoRedirect = false;

            if (printProxyInfo)
            {
                IWebProxy proxy = wr.Proxy;
                Uri proxyAddress = proxy.GetProxy(wr.RequestUri);
                // GetProxy returns the request URI itself when no proxy applies.
                if (proxyAddress == wr.RequestUri)
                {
                    _logger.Info(string.Format("No proxy for {0}",  wr.RequestUri));
                }
                else
                {
                   
                    _logger.Info(string.Format("Proxy for {0} is {1}", wr.RequestUri, proxyAddress));
                }
            }

            try
            {
                using (var response = (HttpWebResponse)wr.GetResponse())
                {
                    // Success needs a 302 whose Location contains /WFE/ in any case; a 200 or
                    // another non-error status falls through to the final false, and 4xx or 5xx
                    // statuses arrive as a WebException caught below.
                    if (response.StatusCode == HttpStatusCode.Found)
                    {
                        if (response.Headers["Location"] != null)
                        {
                            // A relative Location makes this constructor throw, and the catch
                            // turns that into false.
                            Uri redirect = new Uri(response.Headers["Location"]);
                            if (!redirect.AbsoluteUri.ToUpper().Contains("/WFE/"))
                            {
                                if (secure)
                                    return false;
                                else
                                {
                                    if (redirect.Scheme == "https")
                                    {
                                        // Try again by upgrading the original uri to https
                                        Uri upgradedUri =
                                            new Uri(uri.AbsoluteUri.Replace("http://", "https://"));
                                        return CanCommunicateWithTELLERAServer(upgradedUri, false);
                                    }

                                    return false;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                
                _logger.Error("Unable to check communication with: " + uri.ToString(), e);
                return false;
            }
            return false;
        }

        public static bool CanCommunicateWithTELLERAServer(string host, int port, bool secure)
        {
            string address = string.Format(@"{0}://{1}:{2}", secure ? "https" : "http", host, port);
            return CanCommunicateWithTELLERAServer(new Uri(address));
        }
    }
}
