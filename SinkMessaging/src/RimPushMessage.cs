/*
 * Holds one push request: a message number, a PIN, a BES server and push-data text made of
 * newline-separated "name: value" lines. The text is parsed once, in the constructor, into a
 * dictionary that later lookups read. A request-id entry that parses to a nonzero number becomes
 * the identity; otherwise the id is built from the PIN and the message number. Equality compares
 * ids only, and the log formatters mark null or empty fields explicitly.
 */
using System;
using System.Collections.Generic;
using System.Text;

using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Represents one message we want the RIM to send to a user's unit.
    /// 
    /// This is an immutable class.
    /// </summary>
    public sealed class RimPushMessage
    {
        /// <summary>
        /// Keys that are looked up in the parsed push data.
        /// </summary>
        public static readonly string PARAM = "param";
        public static readonly string REQUEST_ID = "request-id";
        public static readonly string GUID = "guid";

        public RimPushMessage(int message, string pin, string besServer, string pushData)
        {
            m_message = message;
            m_userPin = pin;
            m_besServer = besServer;
            m_pushData = pushData;
            // The map must be built before the request-id lookup below, because GetPushDataValue
            // reads it.
            m_pushDataMap = ExtractPushDataInternal();
            String requestId = GetPushDataValue(REQUEST_ID);
            if (requestId != null && requestId != String.Empty)
            {
                // Convert.ToInt32 throws FormatException for non-numeric text, which aborts
                // construction. Example: push data "request-id: 42" gives m_requestId 42 and Id
                // "42".
                m_requestId = Convert.ToInt32(requestId);
            }
            if (m_requestId != 0)
            {
                m_id = requestId;
            }
            else
            {
                // Without a request id the identity is built from PIN and message, e.g. pin "P1"
                // and message 7 give "[P1:7]".
                m_id = "[" + m_userPin + ":" + m_message + "]";
            }
        }

        /// <summary>
        /// True when no nonzero request id was found, which also means Id is the bracketed
        /// PIN:message form.
        /// </summary>
        public bool IsLegacyRimMessage
        {
            get { return m_requestId == 0; }
        }

        /// <summary>
        /// Both the PIN and the BES server must be non-null and non-empty.
        /// </summary>
        public bool IsBlackberry
        {
            get
            {
                return (UserPin != null && UserPin.Length != 0) &&
                        (BesServer != null && BesServer.Length != 0);
            }
        }

        /// <summary>
        /// Missing names give an empty string, never null.
        /// </summary>
        public string GetPushDataValue(string name)
        {
            string val;
            m_pushDataMap.TryGetValue(name, out val);
            return (val == null) ? "" : val;
        }

        public int RequestId
        {
            get { return m_requestId; }
        }

        public string Id
        {
            get { return m_id; }
        }

        public int Message
        {
            get { return m_message; }
        }

        public string UserPin
        {
            get { return m_userPin; }
        }

        public string BesServer
        {
            get { return m_besServer; }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the map this object relies on.
        /// </summary>
        public IDictionary<string, string> ExtractPushData()
        {
            return new Dictionary<string, string>(m_pushDataMap);
        }

        private IDictionary<string, string> ExtractPushDataInternal()
        {
            IDictionary<string, string> dict = new Dictionary<string, string>();
            if (m_pushData == null)
            {
                return dict;
            }
            // Splits on '\n' only; a trailing '\r' on a line is removed by the Trim on the value.
            String[] strings = m_pushData.Split('\n');
            int length = strings.Length;
            for (int i = 0; i < length; i++)
            {
                String line = strings[i];
                int index = line.IndexOf(':');
                // Skips lines with no colon, a leading colon (empty name) or a trailing colon
                // (empty value). A value that is only spaces passes this check and trims to "".
                if (index == -1 || index == 0 || index == line.Length - 1)
                {
                    continue;
                }
                // The split is at the first colon, so values may contain colons: "guid: a:b" gives
                // name "guid" and value "a:b".
                String name = line.Substring(0, index).Trim();
                String value = line.Substring(index + 1).Trim();
                // Dictionary.Add throws on a repeated name, so duplicate keys in push data make
                // construction fail.
                dict.Add(name, value);
            }
            return dict;
        }
        public override string ToString()
        {
            return ShowInfo(true);
        }

        /// <summary>
        /// The non-verbose form is "Id pin message ", e.g. "[P1:7] P1 7 "; the verbose form appends
        /// the server and the raw push data in braces.
        /// </summary>
        public string ShowInfo(bool verbose)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Id);
            sb.Append(' ');
            AppendStringForLog(sb, "pin", UserPin);
            sb.Append(' ');
            sb.Append(Message);
            sb.Append(' ');
            if (verbose)
            {
                AppendStringForLog(sb, "BesServer", BesServer);
                sb.Append(" {");
                AppendStringForLog(sb, "PushData", m_pushData);
                sb.Append("} ");
            }
            return sb.ToString();
        }

        private void AppendStringForLog(StringBuilder sb, string what, string value)
        {
            if (value == null)
            {
                sb.Append("[null ");
                sb.Append(what);
                sb.Append(']');
                return;
            }
            if (value.Length == 0)
            {
                sb.Append("[empty ");
                sb.Append(what);
                sb.Append(']');
                return;
            }
            sb.Append(value);
        }

        public override bool Equals(Object other)
        {
            if (other == null || GetType() != other.GetType())
            {
                return false;
            }
            RimPushMessage pm = (RimPushMessage)other;
            return Id.Equals(pm.Id);
        }

        /// <summary>
        /// With a request id the number itself is the hash; equal ids imply equal request ids, so
        /// equal objects always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_requestId == 0)
            {
                return Id.GetHashCode();
            }
            else
            {
                return m_requestId;
            }
        }

        private readonly int m_message;
        private readonly string m_userPin;
        private readonly string m_besServer;
        private readonly string m_pushData;
        private readonly int m_requestId;
        private readonly string m_id;
        private readonly IDictionary<string, string> m_pushDataMap;

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(RimPushMessage));

        

    }
}
