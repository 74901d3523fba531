// One client connection of the SQL Server stand-in: the TDS messages SqlClient sends (pre-login,
// login, SQL batch), the batches run on the SQLite file of the database named at login. SQL
// Server's catalogue tables that the callers query (sysobjects, sysdatabases) are temporary views
// and tables of each connection. Logins are not checked (a sign-in service is not rebuilt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace BES
{
    public class TdsSession
    {
        private const byte PRELOGIN = 0x12, LOGIN7 = 0x10, SQL_BATCH = 0x01, ATTENTION = 0x06, REPLY = 0x04;
        private const int DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;

        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly string m_folder;
        private SqliteConnection m_db;

        public TdsSession(TcpClient client, string folder)
        {
            m_client = client;
            m_stream = client.GetStream();
            m_folder = folder;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    if (type == PRELOGIN)
                        // VERSION, ENCRYPTION = not supported
                        Send(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2 });
                    else if (type == LOGIN7)
                        Login(message);
                    else if (type == SQL_BATCH)
                        Batch(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0)));
                    else if (type == ATTENTION)
                        Send(Done(new MemoryStream(), DONE_ATTN, 0));
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (m_db != null)
                    m_db.Dispose();
                m_client.Close();
            }
        }

        private void Login(byte[] login)
        {
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
            MemoryStream reply = new MemoryStream();
            string file = Path.Combine(m_folder, database + ".db");
            if (database.ToLowerInvariant() != "master" && !File.Exists(file))
            {
                Error(reply, 4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                Send(Done(reply, DONE_ERROR, 0));
                return;
            }
            m_db = new SqliteConnection("Data Source=" + (database.ToLowerInvariant() == "master" ? ":memory:" : file));
            m_db.Open();
            Execute("CREATE TEMP VIEW sysobjects AS SELECT name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' END AS type FROM main.sqlite_master");
            Execute("CREATE TEMP TABLE sysdatabases (name TEXT)");
            foreach (string db in Directory.GetFiles(m_folder, "*.db"))
                Execute("INSERT INTO sysdatabases VALUES (@name)", Path.GetFileNameWithoutExtension(db));

            // ENVCHANGE database, LOGINACK (TDS 7.4), DONE
            byte[] name = Encoding.Unicode.GetBytes(database);
            reply.WriteByte(0xE3);
            Write16(reply, 3 + name.Length);
            reply.WriteByte(1);
            reply.WriteByte((byte) database.Length);
            reply.Write(name, 0, name.Length);
            reply.WriteByte(0);
            byte[] server = Encoding.Unicode.GetBytes("BES");
            reply.WriteByte(0xAD);
            Write16(reply, 10 + server.Length);
            reply.Write(new byte[] { 1, 0x74, 0, 0, 4, 3 }, 0, 6);
            reply.Write(server, 0, server.Length);
            reply.Write(new byte[] { 11, 0, 0, 0 }, 0, 4);
            Send(Done(reply, 0, 0));
        }

        private void Batch(string sql)
        {
            MemoryStream reply = new MemoryStream();
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, m_db))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        Send(Done(reply, DONE_COUNT, reader.RecordsAffected));
                        return;
                    }
                    char[] kinds = ColumnMetadata(reply, reader);
                    long rows = 0;
                    for (; reader.Read(); rows++)
                        Row(reply, reader, kinds);
                    Send(Done(reply, DONE_COUNT, rows));
                }
            }
            catch (SqliteException e)
            {
                reply.SetLength(0);
                Error(reply, 208, e.Message);
                Send(Done(reply, DONE_ERROR, 0));
            }
        }

        /// <summary>COLMETADATA: int (i), bit (b) or nvarchar (s) columns after their declared types.</summary>
        private static char[] ColumnMetadata(MemoryStream reply, SqliteDataReader reader)
        {
            char[] kinds = new char[reader.FieldCount];
            reply.WriteByte(0x81);
            Write16(reply, reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string declared = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
                kinds[i] = declared.Contains("INT") ? 'i' : declared.Contains("BIT") || declared.Contains("BOOL") ? 'b' : 's';
                reply.Write(new byte[] { 0, 0, 0, 0, 1, 0 }, 0, 6);
                if (kinds[i] == 'i')
                    reply.Write(new byte[] { 0x26, 4 }, 0, 2);
                else if (kinds[i] == 'b')
                    reply.Write(new byte[] { 0x68, 1 }, 0, 2);
                else
                    reply.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }, 0, 8);
                byte[] name = Encoding.Unicode.GetBytes(reader.GetName(i));
                reply.WriteByte((byte) (name.Length / 2));
                reply.Write(name, 0, name.Length);
            }
            return kinds;
        }

        private static void Row(MemoryStream reply, SqliteDataReader reader, char[] kinds)
        {
            reply.WriteByte(0xD1);
            for (int i = 0; i < kinds.Length; i++)
            {
                object value = reader.GetValue(i);
                bool isNull = value == null || value is DBNull;
                if (kinds[i] == 'i')
                {
                    reply.WriteByte((byte) (isNull ? 0 : 4));
                    if (!isNull)
                        reply.Write(BitConverter.GetBytes(Convert.ToInt32(value)), 0, 4);
                }
                else if (kinds[i] == 'b')
                {
                    reply.WriteByte((byte) (isNull ? 0 : 1));
                    if (!isNull)
                        reply.WriteByte((byte) (Convert.ToBoolean(value) ? 1 : 0));
                }
                else if (isNull)
                    Write16(reply, 0xFFFF);
                else
                {
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value));
                    Write16(reply, text.Length);
                    reply.Write(text, 0, text.Length);
                }
            }
        }

        private static void Error(MemoryStream reply, int number, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = Encoding.Unicode.GetBytes("BES");
            reply.WriteByte(0xAA);
            Write16(reply, 4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4);
            reply.Write(BitConverter.GetBytes(number), 0, 4);
            reply.Write(new byte[] { 1, 16 }, 0, 2);
            Write16(reply, message.Length);
            reply.Write(text, 0, text.Length);
            reply.WriteByte(3);
            reply.Write(server, 0, server.Length);
            reply.Write(new byte[] { 0, 1, 0, 0, 0 }, 0, 5);
        }

        private static byte[] Done(MemoryStream reply, int status, long rows)
        {
            reply.WriteByte(0xFD);
            Write16(reply, status);
            Write16(reply, 0);
            reply.Write(BitConverter.GetBytes(rows), 0, 8);
            return reply.ToArray();
        }

        private void Execute(string sql, params string[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, m_db))
            {
                foreach (string value in values)
                    command.Parameters.AddWithValue("@name", value);
                command.ExecuteNonQuery();
            }
        }

        private static void Write16(Stream s, int value)
        {
            s.WriteByte((byte) value);
            s.WriteByte((byte) (value >> 8));
        }

        /// <summary>Reads one message (all packets up to the end-of-message flag); null at end of stream.</summary>
        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header, 8))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = m_stream.Read(buffer, read, count - read)) == 0)
                    return false;
            }
            return true;
        }

        /// <summary>Sends a reply in packets of at most 4096 bytes.</summary>
        private void Send(byte[] body)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int size = Math.Min(4096 - 8, body.Length - offset);
                byte[] packet = new byte[size + 8];
                packet[0] = REPLY;
                packet[1] = (byte) (offset + size == body.Length ? 1 : 0);
                packet[2] = (byte) (packet.Length >> 8);
                packet[3] = (byte) packet.Length;
                packet[6] = id++;
                Array.Copy(body, offset, packet, 8, size);
                m_stream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < body.Length);
        }
    }
}
