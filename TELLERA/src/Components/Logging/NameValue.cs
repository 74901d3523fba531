using System;
using System.Globalization;

namespace TELLERA.Components.Logging
{
    /// <summary>
    /// A named measurement with its type and the local time it was taken, kept in the registry as
    /// the text ToString gives and read back with Load.
    /// </summary>
    public class NameValue
    {
        private const char Separator = '|';

        public NameValue(string name, string value, int type, DateTime enteredDate)
        {
            Name = name;
            Value = value;
            Type = type;
            EnteredDate = enteredDate;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public int Type { get; private set; }
        public DateTime EnteredDate { get; private set; }

        /// <summary>
        /// "type|date|name|value", the date in round-trip form; the value may hold the separator.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Separator.ToString(), Type.ToString(CultureInfo.InvariantCulture),
                EnteredDate.ToString("o", CultureInfo.InvariantCulture), Name, Value);
        }

        /// <summary>
        /// Reads the text ToString gives; anything else gives null.
        /// </summary>
        public static NameValue Load(string text)
        {
            string[] parts = text.Split(new[] { Separator }, 4);
            int type;
            DateTime enteredDate;
            if (parts.Length < 4 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out type)
                || !DateTime.TryParse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out enteredDate))
            {
                return null;
            }
            return new NameValue(parts[2], parts[3], type, enteredDate);
        }
    }
}
