/*
 * Converts a key between the notation X400DNParser reads and the one X500DNParser writes, and
 * escapes commas inside DN values. FormatSystemId parses with X400DNParser, formats with
 * X500DNParser and lower-cases the result. UnformatSystemId reverses the two parsers.
 */
using System;
using System.Text;
using log4net;
using TELLERA.Components.Mail;

namespace TELLERA.Components.Synchronization
{
	public static class ExchangeProviderUtils
	{
		public static string FormatSystemId(string primaryKey)
		{
            if(primaryKey == null)
                throw new ArgumentNullException("primaryKey");

			// The result is lower-cased; UnformatSystemId applies no case change of its own.
			return new X500DNParser().FormatString(new X400DNParser().Parse(primaryKey)).ToLowerInvariant();
		}

		public static string UnformatSystemId(string systemId)
		{
			return new X400DNParser().FormatString(new X500DNParser().Parse(systemId));
		}

        /// <summary>
        /// Escapes every comma inside a value and leaves unescaped only the last comma before the
        /// next '=', which separates components. For example, CN=a,b,OU=x becomes CN=a\,b,OU=x. An
        /// empty DN throws IndexOutOfRangeException at the final DN[componentStart].
        /// </summary>
        public static string EscapeCommas(string DN)
        {
            StringBuilder returnString = new StringBuilder();
            // Marks where the pending, not yet appended segment begins. After the first one,
            // segments start at an '=' or a ','.
            int componentStart = 0;

            for (int dnPosition = 0; dnPosition < DN.Length; dnPosition++)
            {
                int length = dnPosition - componentStart;
                switch (DN[dnPosition])
                {
                    case '=':
                        returnString.Append(DN.Substring(componentStart, length));
                        componentStart = dnPosition;
                        break;
                    case ',':
                        if (componentStart != dnPosition)
                        {
                            // The segment being flushed starts with a comma, and another comma
                            // followed before any '='. That earlier comma belongs to a value, so
                            // it is escaped.
                            if (DN[componentStart] == ',')
                            {
                                returnString.Append('\\');
                            }
                            returnString.Append(DN.Substring(componentStart, length));
                            componentStart = dnPosition;
                        }
                        break;
                    // Skips the character after a backslash, so already-escaped characters are
                    // copied through as they are.
                    case '\\':
                        dnPosition++;
                        break;
                }
            }
            // A pending comma here has no '=' after it, so it is escaped too. A trailing comma,
            // for example, gets a backslash.
            if (DN[componentStart] == ',')
            {
                returnString.Append('\\');
            }
            returnString.Append(DN.Substring(componentStart));

            return returnString.ToString();
        }
	}
}
