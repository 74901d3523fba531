using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests.Exchange
{
    /// <summary>
    /// Active Directory as the directory provider sees it: Debian's slapd on a free port of 127.0.0.1,
    /// with the schema of stubs/ActiveDirectory and a data folder of its own loaded from the given LDIF.
    /// </summary>
    public sealed class ActiveDirectoryStandIn : IDisposable
    {
        private readonly Process m_process;

        public int Port { get; private set; }

        public ActiveDirectoryStandIn(string suffix, string ldif)
        {
            string folder = ProgramRunner.NewFolder();
            string schema = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "ActiveDirectory", "ad.schema"));
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            string conf = Path.Combine(folder, "slapd.conf");
            File.WriteAllText(conf, string.Join("\n",
                "include /etc/ldap/schema/core.schema", "include /etc/ldap/schema/cosine.schema", "include \"" + schema + "\"",
                "pidfile \"" + Path.Combine(folder, "slapd.pid") + "\"", "modulepath /usr/lib/ldap", "moduleload back_mdb",
                "defaultsearchbase \"" + suffix + "\"", "database mdb", "suffix \"" + suffix + "\"", "directory \"" + Path.Combine(folder, "data") + "\"", "maxsize 10485760", ""));
            File.WriteAllText(Path.Combine(folder, "data.ldif"), ldif);
            Run("/usr/sbin/slapadd", string.Format("-f \"{0}\" -l \"{1}\"", conf, Path.Combine(folder, "data.ldif")));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_process = Process.Start(new ProcessStartInfo("/usr/sbin/slapd", string.Format("-d 0 -f \"{0}\" -h ldap://127.0.0.1:{1}/", conf, Port))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            m_process.ErrorDataReceived += (s, e) => { };
            m_process.BeginErrorReadLine();
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) break;
                }
                catch (SocketException)
                {
                    if (i == 100 || m_process.HasExited) throw new InvalidOperationException("slapd did not start");
                    Thread.Sleep(100);
                }
            }
        }

        private static void Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException(file + ": " + error);
            }
        }

        public void Dispose()
        {
            if (!m_process.HasExited)
            {
                m_process.Kill();
            }
            m_process.WaitForExit(5000);
        }
    }
}
