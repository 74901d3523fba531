using System;
using System.Runtime.InteropServices;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// This class represents a folder row.
    /// </summary>
    public class ResultRowAdapter : IDisposable
    {
        private const int HEX_BASE = 16;
        private const string BYTE_STRING_PADDING = "0";

        private int m_entryIdPropInx;

        private IRow m_row;
        private IMapiMessage m_message;
        private IFolder m_parentFolder;

        private bool m_isDisposed;

        /// <summary>
        /// Creates a new folder row wrapper
        /// </summary>
        /// <param name="entryIdPropInx">the index of the entryId property</param>
        public ResultRowAdapter(IRow row, IFolder parentFolder, int entryIdPropInx)
        {
            // Dispose releases only the opened message. The row and the folder stay with their
            // owner.
            m_row = row;
            m_parentFolder = parentFolder;
            m_entryIdPropInx = entryIdPropInx;
        }

        /// <summary>
        /// A row whose entry id is its first column.
        /// </summary>
        public ResultRowAdapter(IRow row, IFolder parentFolder) : this(row, parentFolder, 0)
        {
        }

        /// <summary>
        /// Returns the message that this row represents
        /// </summary>
        public IMapiMessage MapiMessage
        {
            get
            {
                // The message is opened only once and cached until it is detached or disposed. The
                // entry id column must hold a string.
                if (m_message == null)
                {
                    string entryId = m_row.Item(m_entryIdPropInx) as string;
                    m_message = m_parentFolder.OpenMessage(entryId);
                }

                return m_message;
            }
            
        }

        /// <summary>
        /// Detaches the message from this result row adapter. The
        /// adapter does not dispose of the message after this
        /// call is made. The message will need to be manually released once
        /// completed.
        /// </summary>
        public IMapiMessage DetachMessage()
        {
            IMapiMessage msg = MapiMessage;
            // Clearing the field keeps Dispose from closing and releasing a message the caller now
            // owns. If no message was open yet, one is opened first.
            m_message = null;
            return msg;
        }

        /// <summary>
        /// Gets the value at the specified index. Valid indexes are 
        /// dependent upon the property columns specified in the query.
        /// All the messages that the query will return will have the
        /// same property columns, and all the folders that the query
        /// will return will have the same property columns. Note that it
        /// is possible for the column to have no value, and therefore
        /// which return null.
        /// </summary>
        public object this[int inx]
        {
            get
            {
                return m_row.Item(inx);
            }
        }

        internal T Get<T>(int inx)
        {
            return Get(inx, default(T));
        }

        internal T Get<T>(int inx, T defaultValue)
        {
            object val = this[inx];
            // A null column or a value of another type yields defaultValue. No conversion is
            // tried, so a boxed int is not returned as a long.
            return (val is T) ? (T)val : defaultValue;
        }

        /// <summary>
        /// Gets the string value at the specified index
        /// </summary>
        public string GetString(int inx)
        {
            // The column must hold a value, since ToString is called on it directly.
            return this[inx].ToString();
        }

        /// <summary>
        /// Returns a date time object at the given index.
        /// 
        /// Because Exchange reports null for MapiDateTimes that
        /// were never set, I am returning a much higher value
        /// that any reasonable application would set: DateTime.MaxValue. 
        /// In this way, function sorts often with null MapiTimes going 
        /// to the bottom or top of a sort (ascending/descending).
        /// </summary>
        public DateTime GetDateTime(int inx)
        {
            object val = m_row.Item(inx);

            if (val is DateTime)
                return (DateTime)val;
            else
                return DateTime.MaxValue;
        }

        /// <summary>
        /// Gets the bool value as the specified item
        /// </summary>
        public bool GetBool(int inx)
        {
            object val = m_row.Item(inx);
            return (val != null && val is bool) ? (bool)val : false;
        }

        /// <summary>
        /// returns the byte array value at the specified index
        /// </summary>
        public byte[] GetByteArray(int inx)
        {
            string dataStr = this[inx].ToString();
            return ConvertByteArray(dataStr);
        }

        /// <summary>
        /// converts a byte array contained by a string into an array of bytes
        /// </summary>
        public static byte[]  ConvertByteArray(string dataStr)
        {
            // Input must have an even length: every two hex digits become one byte, so "0AFF"
            // gives { 0x0A, 0xFF }.
            byte[] data = new byte[dataStr.Length / 2];
            for (int i = 0; i < dataStr.Length; i += 2)
            {
                string byteString = dataStr.Substring(i, 2);
                data[i / 2] = Convert.ToByte(byteString, HEX_BASE);
            }

            return data;
        }

        /// <summary>
        /// converts a byte array to string. This is the reverse operation
        /// of ConvertByteArray
        /// </summary>
        public static string ConvertByteArrayToString(byte[] bytes)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            
            foreach (byte val in bytes)
            {
                string valStr = Convert.ToString(val, HEX_BASE);
                // Convert.ToString gives "a" for 10, so it is padded to "0a". Every byte then
                // takes exactly two characters, which ConvertByteArray relies on when it splits
                // the string.
                if (valStr.Length == 1)
                    str.Append(BYTE_STRING_PADDING);
                    
                str.Append(valStr);
            }

            return str.ToString();
        }

        /// <summary>
        /// checks if the object supports the specified type. if it does, then
        /// the object is safely cast to this type. otherwise the default value
        /// is returned.
        /// </summary>
        public static object SafeCast(object val, Type t, object defaultValue)
        {
            // val must not be null. Derived types also count as assignable.
            if (t.IsAssignableFrom(val.GetType()))
                return val;
            else
                return defaultValue;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Dispose has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Makes repeated Dispose calls a no-op.
            if (m_isDisposed)
                return;

            if (isDisposing && m_message != null)
            {
                // Close is called while the reference is still live, then the runtime wrapper is
                // released and the field cleared.
                m_message.Close();
                TELLERA.Components.Interop.ComScope.Create(m_message).Dispose();
                m_message = null;
            }

            m_isDisposed = true;
        }

        ~ResultRowAdapter()
        {
            Dispose(false);
        }

        #endregion
    }
}
