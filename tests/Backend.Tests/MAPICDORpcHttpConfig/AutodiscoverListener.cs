using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Backend.Tests.MAPICDORpcHttpConfig
{
    /// <summary>
    /// Exchange's Autodiscover service as the program reaches it: https://localhost:port/autodiscover/autodiscover.xml
    /// with a self-signed certificate made by openssl, answering each POX request for an address with the
    /// Outlook account the test gives as its protocols.
    /// </summary>
    public sealed class AutodiscoverListener : IDisposable
    {
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 m_certificate;
        private readonly string m_protocols;

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public string Requested { get; private set; }

        public AutodiscoverListener(string protocols)
        {
            m_protocols = protocols;
            string folder = ProgramRunner.NewFolder();
            Run("req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost -keyout key.pem -out cert.pem", folder);
            Run("pkcs12 -export -legacy -inkey key.pem -in cert.pem -out cert.pfx -passout pass:x", folder);
            m_certificate = new X509Certificate2(Path.Combine(folder, "cert.pfx"), "x");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private static void Run(string arguments, string folder)
        {
            using (Process process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException("openssl: " + error);
            }
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                using (client)
                using (var ssl = new SslStream(client.GetStream()))
                {
                    try
                    {
                        ssl.AuthenticateAsServer(m_certificate);
                        Answer(ssl);
                    }
                    catch (IOException) { }
                }
            }
        }

        private void Answer(Stream stream)
        {
            string head = "";
            while (!head.EndsWith("\r\n\r\n")) head += (char)stream.ReadByte();
            if (head.IndexOf("Expect: 100-continue", StringComparison.OrdinalIgnoreCase) >= 0) Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] body = new byte[int.Parse(Regex.Match(head, @"Content-Length: *(\d+)", RegexOptions.IgnoreCase).Groups[1].Value)];
            for (int read = 0; read < body.Length; ) read += stream.Read(body, read, body.Length - read);
            Requested = Regex.Match(Encoding.UTF8.GetString(body), "<EMailAddress>([^<]*)</EMailAddress>").Groups[1].Value;
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006\">" +
                "<Response xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a\">" +
                "<User><DisplayName>" + Requested + "</DisplayName></User>" +
                "<Account><AccountType>email</AccountType><Action>settings</Action>" + m_protocols + "</Account></Response></Autodiscover>";
            byte[] answer = Encoding.UTF8.GetBytes(xml);
            Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nConnection: close\r\nContent-Length: " + answer.Length + "\r\n\r\n");
            stream.Write(answer, 0, answer.Length);
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            m_listener.Stop();
        }
    }
}
