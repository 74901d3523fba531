using System;
using System.Collections.Generic;

using log4net;

namespace TELLERA.Components.Mail
{
    /// <summary>
    /// The base class for DN(Distinguished Name) parsers.  
    /// </summary>
    public abstract class DNParser
    {
        /// <summary>
        /// State is per call, so one instance must not parse two texts at once.
        /// </summary>
        private string m_text;			// actual text we're parsing
        private int m_inx;

        private List<DNComponent> m_components;

        /// <summary>
        /// Formats the generalized name given by a list of components
        /// </summary>
        /// <param name="components">components to format</param>
        /// <returns>The formatted version of the generalized name</returns>
        public abstract string FormatString(List<DNComponent> components);

        /// <summary>
        /// Parses the text of a DN.  
        /// </summary>
        /// <param name="text">text of the DN.</param>
        /// <returns>a list end result of parsing</returns>
        public List<DNComponent> Parse(string text)
        {
            try
            {
                // Init must reset the index and list before the subclass Parse runs, because
                // AddFront and AddBack write into this list.
                Init(text);
                m_text = text;
                Parse();
                return GetResults();
            }
            catch (ParseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped with the current index and text; GetResults has not
                // run yet, so m_text still holds the input.
                throw new ParseException(ex, m_inx, m_text);
            }
        }

        private void Init(string text)
        {
            m_text = text;
            m_inx = 0;

            m_components = new List<DNComponent>();
        }

        /// <summary>
        /// Does the real parsing of the text, invoking the Abstract methods.
        /// Subordinate implementations are responsible for calling AddFront()
        /// or AddBack() for each component parsed.
        /// Called from Parse().
        /// </summary>
        protected abstract void Parse();

        // Passes parsing results back to the caller.  Called from Parse().
        private List<DNComponent> GetResults()
        {
            // Releases the text and list so the parser does not keep them; a later call to
            // NextChar or PeekChar before the next Parse would throw.
            m_text = null;
            List<DNComponent> result = m_components;
            m_components = null;
            return result;
        }

        /// <summary>
        /// Allows the subclass to report parsing results.  It should
        /// call this for each DNComponent parsed.  Adds new entries to the front
        /// of the list.
        /// </summary>
        /// <param name="c">The new DNComponent to add to the front of the name component list</param>
        protected void AddFront(DNComponent c)
        {
            // Inserting at the front reverses the order, so a right-to-left parse yields
            // left-to-right components.
            m_components.Insert(0, c);
        }

        /// <summary>
        /// Adds a new component to the back of the list of components
        /// </summary>
        /// <param name="c">component to add</param>
        protected void AddBack(DNComponent c)
        {
            m_components.Add(c);
        }

        /// <summary>
        /// Gets the next character from the input.
        /// </summary>
        /// <returns>The next character or a zero if there are no more characters.</returns>
        protected virtual char NextChar()
        {
            // End of input returns '\0', so input that itself contains '\0' cannot be told apart
            // from the end.
            if (m_inx == m_text.Length)
            {
                return '\0';
            }
            return m_text[m_inx++];
        }

        /// <summary>
        /// Pushes one character back so it can be read again.
        /// </summary>
        protected void PushBack()
        {
            // There is no bounds check, so the caller must only push back after a successful read.
            --m_inx;
        }

        /// <summary>
        /// Gets the next character without changing the input pointer.
        /// </summary>
        /// <returns>Next character from the input</returns>
        protected char PeekChar()
        {
            if (m_inx == m_text.Length)
            {
                return '\0';
            }
            return m_text[m_inx];
        }

        /// <summary>
        /// returns my current location in the string
        /// </summary>
        protected int CurrentLocation
        {
            get { return m_inx; }
        }

        /// <summary>
        /// returns entire text passed in
        /// </summary>
        protected string Text
        {
            get { return m_text; }
        }

        /// <summary>
        /// Creates a ParseException with the given message.
        /// </summary>
        /// <param name="message">What's wrong</param>
        /// <returns>A ParseException to be thrown by the caller.</returns>
        protected ParseException CreateException(string message)
        {
            return new ParseException(message, m_inx, m_text);
        }
    }
}
