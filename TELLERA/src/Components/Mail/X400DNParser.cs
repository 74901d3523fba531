/*
 * Converts between a list of DN components and a slash-delimited string of the form
 * /name=value/name=value. FormatString writes each component in list order and escapes values with
 * '$'. Parse reads the same form back through the base class character reader and adds each
 * component with AddBack as it is met. Output of FormatString parses back to the same list when
 * every name consists of letters, digits and hyphens.
 */
using System.Collections.Generic;
using System.Text;

namespace TELLERA.Components.Mail
{
    /// <summary>
    /// X400DNParser
    /// </summary>
    public class X400DNParser : DNParser
    {
        public override string FormatString(List<DNComponent> components)
        {
            StringBuilder buffer = new StringBuilder(components.Count * 20);
            foreach (DNComponent dnc in components)
            {
                buffer.Append('/').Append(dnc.Name).Append('=').Append(Quote(dnc.Value));
            }
            return buffer.ToString();
        }

        /// <summary>
        /// '$' is doubled before '/' is escaped, so the '$' added for a slash is not doubled again;
        /// for example a/b$ becomes a$/b$$.
        /// </summary>
        private string Quote(string value)
        {
            return value.Replace("$", "$$").Replace("/", "$/");
        }

        protected override void Parse()
        {
            // Components repeat while the next character is '/'; the '/' that ends a value is
            // pushed back by NextValueChar so this test sees it.
            while (NextChar() == '/')
            {
                AddBack(ParseComponent());
            }

            // Once the loop stops, the parse fails unless a further read returns the '\0' end
            // marker.
            if (NextChar() != '\0')
                throw CreateException("Unexpected trailing characters");
        }

        private DNComponent ParseComponent()
        {
            string name = ParseName();

            if (NextChar() != '=')
                throw CreateException("Expected '=' after name " + name);

            string value = ParseValue();
            return new DNComponent(name, value);
        }

        /// <summary>
        /// Collects letters, digits and hyphens, possibly none, and pushes back the first other
        /// character so ParseComponent can test it for '='.
        /// </summary>
        private string ParseName()
        {
            StringBuilder buffer = new StringBuilder();
            for (char c = NextChar(); char.IsLetterOrDigit(c) || c == '-'; c = NextChar())
            {
                buffer.Append(c);
            }
            PushBack();
            return buffer.ToString();
        }

        private string ParseValue()
        {
            StringBuilder buffer = new StringBuilder();
            for (char c = NextValueChar(); c != '\0'; c = NextValueChar())
            {
                buffer.Append(c);
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Undoes Quote: '$' yields the next character literally, so $$ gives $ and $/ gives a
        /// slash that stays in the value, while an unescaped '/' is pushed back and reported as
        /// '\0' to end the value.
        /// </summary>
        private char NextValueChar()
        {
            char c = NextChar();
            switch (c)
            {
                case '$':
                    return NextChar(); // next char might be $ too.

                case '/': // end of component
                    PushBack();
                    return '\0';

                default:
                    return c;
            }
        }
    }
}
