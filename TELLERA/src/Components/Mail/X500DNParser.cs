/*
 * Converts between DN component lists and comma-separated strings such as CN=Bob,O=Org.
 * FormatString reverses a copy of the list and joins name=value pairs with commas,
 * backslash-escaping special characters. Parse reads components left to right and stores each with
 * AddFront; because FormatString reverses before joining, a parsed list formats back in text
 * order. Values are either bare, ending at any special character, or double-quoted. In both forms
 * a backslash introduces either a literal special character or two hex digits. NextChar is
 * overridden so that CR or LF anywhere in the input raises a parse error.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TELLERA.Components.Converters;
using TELLERA.Components.Utils;
using TELLERA.Utils.Collections;

namespace TELLERA.Components.Mail
{
    /// <summary>
    /// X500DNParser
    /// </summary>
    public class X500DNParser : DNParser
    {
        /// <summary>
        /// Characters that end a bare value and are always escaped when formatting; the backslash
        /// itself is among them.
        /// </summary>
        private const string SPECIAL_CHARS  = "\",=+<>;\\";
        /// <summary>
        /// Rejected anywhere in the input by the NextChar override.
        /// </summary>
        private const string INVALID_CHARS  = "\r\n";

        /// <summary>
        /// Escaped only in the first position of a value, so '#' or a space is literal elsewhere.
        /// </summary>
        private const string LEADING_SPECIAL_CHARS  = "# ";
        /// <summary>
        /// Escaped only as the last character, so a trailing space survives formatting and parsing.
        /// </summary>
        private const string TRAILING_SPECIAL_CHARS = " ";
        private const char   ESCAPE_CHARACTER       = '\\';

        public override string FormatString(List<DNComponent> components)
        {
            // Reverses a copy, so the caller's list keeps its stored order.
            List<DNComponent> tmp = new List<DNComponent>(components);
            tmp.Reverse();

            return StringUtils.Join(Algorithms.ConvertAll(tmp, delegate(DNComponent dnc) { return dnc.Name + "=" + Quote(dnc.Value); }), ",");
        }

        /// <summary>
        /// Null or empty values format as an empty string, and each character is escaped on its
        /// own; for the value ' a,b ' the result is '\ a\,b\ ', because the leading space, the
        /// comma and the trailing space are all escaped.
        /// </summary>
        private string Quote(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            int length      = value.Length;
            StringBuilder s = new StringBuilder(length);
            for(int i = 0; i < length; ++i)
            {
                char c          = value[i];
                bool firstChar  = (i == 0);
                bool lastChar   = (i == (length - 1));

                s.Append(EscapeCharacter(c, firstChar, lastChar));
            }

            return s.ToString();
        }

        private static string EscapeCharacter(char value, bool isFirstCharacter, bool isLastCharacter)
        {
            if (ShouldEscapeCharacter(value, isFirstCharacter, isLastCharacter))
            {
                return ESCAPE_CHARACTER + value.ToString();
            }
            
            return new string(new char[] { value });
        }

        protected override void Parse()
        {
            // The do-while requires at least one component, so empty input fails in ParseName.
            // After each value the next character must be ',' to continue. Any other special
            // character left by ParseBareString, such as '+', ends the loop, after which a further
            // read must reach the '\0' end marker.
            do
            {
                ParseNameComponent();
            }
            while (NextChar() == ',');
            
            if (NextChar() != '\0')
                throw CreateException("Unexpected trailing characters");
        }

        private void ParseNameComponent()
        {
            string name = ParseName();

            if (NextChar() != '=')
                throw CreateException("Expected '=' after name " + name);

            string value = ParseValue();
            AddFront(new DNComponent(name, value));
        }

        /// <summary>
        /// Names must start with a letter and continue with letters, digits or hyphens; the first
        /// other character is pushed back so the caller can require '='.
        /// </summary>
        private string ParseName()
        {
            StringBuilder buffer    = new StringBuilder();

            char c = NextChar();
            if (!char.IsLetter(c))
                throw CreateException("Name must start with letter");

            do
            {
                buffer.Append(c);
                c = NextChar();
            }
            while (char.IsLetterOrDigit(c) || c == '-');

            PushBack();
            return buffer.ToString();
        }

        private string ParseValue()
        {
            // Peeks so that a bare value keeps its first character; only a leading double quote
            // selects the quoted form.
            char c = PeekChar();
            if(c == '"')
                return ParseQuotedString();

            return ParseBareString();
        }

        private string ParseBareString()
        {
            StringBuilder buffer    = new StringBuilder();
            char c                  = ParseStringChar();
            while( c != '\0')
            {
                buffer.Append(c);
                c = ParseStringChar();
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Reads until a double quote or the end of input, decoding backslash pairs. An escaped
        /// quote (a backslash, then a quote) is added without ending the string, because ParsePair
        /// returns special characters as they are. Reaching '\0' first throws, reporting the
        /// position saved on entry.
        /// </summary>
        private string ParseQuotedString()
        {
            int start           = CurrentLocation;
            StringBuilder value = new StringBuilder();
            char c;
            for(c = NextChar(); c != '"' && c != '\0'; c = NextChar())
            {
                if (c == ESCAPE_CHARACTER)
                    c = ParsePair();

                value.Append(c);
            }

            if (c != '"')
                throw new ParseException("Unterminated quotes", start, Text);

            return value.ToString();
        }

        /// <summary>
        /// Returns '\0' to end a bare value at an unescaped special character, pushing that
        /// character back so Parse can see a ',' separator.
        /// </summary>
        private char ParseStringChar()
        {
            char c  = NextChar();
            if (c == ESCAPE_CHARACTER)
                return ParsePair();
            else if(SPECIAL_CHARS.IndexOf(c) >= 0)
            {
                PushBack();
                return '\0';
            }

            return c;
        }

        /// <summary>
        /// Every read in this class passes through here, so CR or LF in a name or value fails; a
        /// line feed is reported as 0x0A.
        /// </summary>
        protected override char NextChar()
        {
            char c  = base.NextChar();
            if (IsInvalidCharacter(c))
                throw CreateException("Encountered in invalid character '" + "0x" + string.Format("{0:X2}", Convert.ToInt32(c)) + "'");

            return c;
        }

        /// <summary>
        /// After a backslash, a special character (including '#', space and backslash) is taken
        /// literally. Otherwise exactly two hex digits are required and passed to Hex.ToChar, and
        /// anything else throws.
        /// </summary>
        private char ParsePair()
        {
            char first = NextChar();
            if (IsSpecialCharacter(first))
                return first;
            if(!Hex.IsHexDigit(first))
                throw CreateException("Attempted to parse an invalid escape sequence: \\" + first);

            char second = NextChar();
            if (!Hex.IsHexDigit(second))
                throw CreateException("Attempted to parse an invalid escape sequence: \\" + first + second);

            return Hex.ToChar(new string(new char[] { first, second }));
        }

        private static bool IsSpecialCharacter(char character)
        {
            if(LEADING_SPECIAL_CHARS.IndexOf(character) != -1
            || TRAILING_SPECIAL_CHARS.IndexOf(character) != -1
            || SPECIAL_CHARS.IndexOf(character) != -1
            || character == ESCAPE_CHARACTER)
            {
                return true;
            }

            return false;
        }

        private static bool IsInvalidCharacter(char character)
        {
            if (INVALID_CHARS.IndexOf(character) != -1)
                return true;

            return false;
        }

        /// <summary>
        /// The leading and trailing rules are tested only at their positions; a one-character value
        /// ' ' is both first and last and is escaped once.
        /// </summary>
        private static bool ShouldEscapeCharacter(char value, bool isFirstCharacter, bool isLastCharacter)
        {
            if (isFirstCharacter && LEADING_SPECIAL_CHARS.IndexOf(value) != -1)
                return true;
            if (isLastCharacter && TRAILING_SPECIAL_CHARS.IndexOf(value) != -1)
                return true;
            if (SPECIAL_CHARS.IndexOf(value) != -1)
                return true;

            return false;
        }
    }
}
