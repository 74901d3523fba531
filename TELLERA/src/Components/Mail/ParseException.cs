using System;

namespace TELLERA.Components.Mail
{
    /// <summary>
    /// Generalized exception thrown from DN Parsing.
    /// </summary>
    public class ParseException : ApplicationException
    {
        private int m_loc;
        private string m_text;

        /// <summary>
        /// The message gets " at &lt;index&gt; in '&lt;text&gt;'" appended, e.g. "bad char at 3 in
        /// 'CN=x'".
        /// </summary>
        internal ParseException(string message, int loc, string text)
            : base(message + " at " + loc + " in '" + text + "'")
        {
            m_loc = loc;
            m_text = text;
        }

        internal ParseException(Exception ex, int loc, string text)
            : base(ex.Message + " at " + loc + " in '" + text + "'", ex)
        {
            m_loc = loc;
            m_text = text;
        }

        /// <summary>
        /// The location in the text where the error occurred.
        /// </summary>
        public int Location
        {
            get { return m_loc; }
        }

        /// <summary>
        /// The text being parsed
        /// </summary>
        public string Text
        {
            get { return m_text; }
        }
    }
}
