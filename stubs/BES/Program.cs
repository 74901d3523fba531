// Stand-in for a BlackBerry Enterprise Server, which can't be had here: the SQL Server that holds
// its configuration database, answering the TDS protocol on 127.0.0.1 for databases kept as SQLite
// files, and the MDS push listener (HTTP) that takes push requests for the devices.
//
//   mono bin/BES.exe <sql port> <mds port> <data folder>
//
// Each database is the SQLite file <data folder>/<name>.db (e.g. BESMgmt.db with the tables and
// views the sync reads: ServerConfig, vMDSConfig, vHandheldSummaryInfo, UserConfig). Each push
// accepted by the MDS listener (/push?DESTINATION=<PIN>&...) is added as a line to pushes.txt.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BES
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: BES <sql port> <mds port> <data folder>");
                return;
            }
            string folder = args[2];
            TcpListener sql = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            sql.Start();
            HttpListener mds = new HttpListener();
            mds.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[1])));
            mds.Start();
            new Thread(() => ServePushes(mds, folder)) { IsBackground = true }.Start();
            Console.WriteLine("BES stand-in: SQL Server on 127.0.0.1:{0}, MDS on 127.0.0.1:{1}", args[0], args[1]);
            while (true)
            {
                TcpClient client = sql.AcceptTcpClient();
                new Thread(() => new TdsSession(client, folder).Run()) { IsBackground = true }.Start();
            }
        }

        private static void ServePushes(HttpListener mds, string folder)
        {
            while (mds.IsListening)
            {
                HttpListenerContext context = mds.GetContext();
                string pin = context.Request.QueryString["DESTINATION"];
                int status = context.Request.Url.AbsolutePath == "/push" && !string.IsNullOrEmpty(pin) ? 200 : 400;
                if (status == 200)
                {
                    lock (mds)
                    {
                        File.AppendAllText(Path.Combine(folder, "pushes.txt"), pin + " " + context.Request.Url.Query + "\n");
                    }
                }
                context.Response.StatusCode = status;
                context.Response.Close();
            }
        }
    }
}
