// Stand-in for devBiz.Groupware (the iCalendar library): the PDI
// object model the calendar importers read. The served Ical.Net needs Portable.System.DateTimeOnly
// on net48, which no registry here serves, so the RFC 5545 content lines are read here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devBiz.Groupware.Contracts;

namespace devBiz.Groupware.Contracts
{
    /// <summary>A component that holds recurrence rules: an event or a time zone rule.</summary>
    public interface IRecurrenceComponent
    {
        PDIRecurrence[] RecurrenceRule { get; }
    }
}

namespace devBiz.Groupware
{
    public enum FrequencyType { None, Secondly, Minutely, Hourly, Daily, Weekly, Monthly, Yearly, Day = Daily, Week = Weekly, Month = Monthly, Year = Yearly }

    public enum RelativeType { Start, End }

    /// <summary>One parsed content line: name, parameters and raw value.</summary>
    internal class ContentLine
    {
        public string Name;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Value = "";

        public static ContentLine Parse(string line)
        {
            var result = new ContentLine();
            bool quoted = false;
            int colon = -1;
            for (int i = 0; i < line.Length && colon < 0; i++)
            {
                if (line[i] == '"') quoted = !quoted;
                else if (line[i] == ':' && !quoted) colon = i;
            }
            if (colon < 0) colon = line.Length;
            string[] head = line.Substring(0, colon).Split(';');
            result.Name = head[0].ToUpperInvariant();
            foreach (string p in head.Skip(1))
            {
                int eq = p.IndexOf('=');
                if (eq > 0) result.Parameters[p.Substring(0, eq)] = p.Substring(eq + 1).Trim('"');
            }
            result.Value = colon < line.Length ? line.Substring(colon + 1) : "";
            return result;
        }
    }

    /// <summary>A BEGIN/END block with its properties and nested blocks.</summary>
    public class CalendarComponent
    {
        internal readonly List<ContentLine> Lines = new List<ContentLine>();
        internal readonly List<KeyValuePair<string, CalendarComponent>> Children = new List<KeyValuePair<string, CalendarComponent>>();

        internal ContentLine Line(string name) { return Lines.FirstOrDefault(l => l.Name == name); }

        internal T Value<T>(string name) where T : PDITextValue, new()
        {
            var value = new T();
            ContentLine line = Line(name);
            if (line != null) value.Set(line);
            return value;
        }

        internal T[] All<T>(string name) where T : PDITextValue, new()
        {
            return Lines.Where(l => l.Name == name).Select(l => { var v = new T(); v.Set(l); return v; }).ToArray();
        }

        internal T[] Components<T>(string name) where T : CalendarComponent, new()
        {
            return Children.Where(c => c.Key == name).Select(c => { var t = new T(); t.Lines.AddRange(c.Value.Lines); t.Children.AddRange(c.Value.Children); return t; }).ToArray();
        }

        public PDIRecurrence[] RecurrenceRule { get { return All<PDIRecurrence>("RRULE"); } }
    }

    public class PDITextValue
    {
        internal ContentLine Line = new ContentLine();

        internal virtual void Set(ContentLine line) { Line = line; }

        /// <summary>The value as written in the file.</summary>
        public string Value { get { return Line.Value; } }

        /// <summary>The value with the RFC 5545 text escapes resolved.</summary>
        public string Text
        {
            get { return Line.Value.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\"); }
        }

        public override string ToString() { return Text; }
    }

    public class PDIInteger : PDITextValue
    {
        public int IntValue { get { int value; return Int32.TryParse(Value, out value) ? value : 0; } }
    }

    public class PDIDateTime : PDITextValue
    {
        /// <summary>The written date and time (kind Utc, not shifted by any TZID); MinValue when empty.</summary>
        public DateTime Date
        {
            get
            {
                DateTime date;
                string[] formats = { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" };
                return DateTime.TryParseExact(Value, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date)
                    ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : DateTime.MinValue;
            }
        }
    }

    public class PDICalAddress : PDITextValue
    {
        public string CommonName { get { string cn; return Line.Parameters.TryGetValue("CN", out cn) ? cn : Value; } }
    }

    public class PDITimeZone : PDITextValue
    {
        /// <summary>A UTC offset such as -0500 or +0130.</summary>
        public TimeSpan TimeZone
        {
            get
            {
                string v = Value.Trim();
                if (v.Length < 5) return TimeSpan.Zero;
                var offset = new TimeSpan(Int32.Parse(v.Substring(1, 2)), Int32.Parse(v.Substring(3, 2)), v.Length >= 7 ? Int32.Parse(v.Substring(5, 2)) : 0);
                return v[0] == '-' ? offset.Negate() : offset;
            }
        }
    }

    public class PDIDuration
    {
        public TimeSpan Duration { get; internal set; }

        /// <summary>Reads an RFC 5545 duration such as -PT15M or P1DT2H; the sign is dropped.</summary>
        internal static TimeSpan Parse(string value)
        {
            TimeSpan result = TimeSpan.Zero;
            string number = "";
            foreach (char c in value.ToUpperInvariant())
            {
                if (Char.IsDigit(c)) { number += c; continue; }
                int n = number.Length > 0 ? Int32.Parse(number) : 0;
                number = "";
                switch (c)
                {
                    case 'W': result += TimeSpan.FromDays(7 * n); break;
                    case 'D': result += TimeSpan.FromDays(n); break;
                    case 'H': result += TimeSpan.FromHours(n); break;
                    case 'M': result += TimeSpan.FromMinutes(n); break;
                    case 'S': result += TimeSpan.FromSeconds(n); break;
                }
            }
            return result;
        }
    }

    public class PDITrigger : PDITextValue
    {
        /// <summary>True for a duration before or after the event, false for an absolute time.</summary>
        public bool Relative { get { string type; return !(Line.Parameters.TryGetValue("VALUE", out type) && type.Equals("DATE-TIME", StringComparison.OrdinalIgnoreCase)); } }

        public RelativeType RelativeTo { get { string rel; return Line.Parameters.TryGetValue("RELATED", out rel) && rel.Equals("END", StringComparison.OrdinalIgnoreCase) ? RelativeType.End : RelativeType.Start; } }

        public PDIDuration Duration { get { return new PDIDuration { Duration = Relative ? PDIDuration.Parse(Value) : TimeSpan.Zero }; } }
    }

    /// <summary>An RRULE; each BY part is kept as its comma separated text.</summary>
    public class PDIRecurrence : PDITextValue
    {
        private string Part(string name)
        {
            foreach (string part in Value.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Equals(name, StringComparison.OrdinalIgnoreCase)) return part.Substring(eq + 1);
            }
            return null;
        }

        public string RawValue { get { return Value; } }

        public FrequencyType Freq
        {
            get { FrequencyType f; return Enum.TryParse(Part("FREQ"), true, out f) ? f : FrequencyType.None; }
        }

        public int Interval { get { int i; return Int32.TryParse(Part("INTERVAL"), out i) && i > 0 ? i : 1; } }
        public int Count { get { int i; return Int32.TryParse(Part("COUNT"), out i) ? i : 0; } }

        public PDIDateTime Until
        {
            get { var until = new PDIDateTime(); until.Set(new ContentLine { Name = "UNTIL", Value = Part("UNTIL") ?? "" }); return until; }
        }

        public string ByDay { get { return Part("BYDAY"); } }
        public string ByMonth { get { return Part("BYMONTH"); } }
        public string ByMonthDay { get { return Part("BYMONTHDAY"); } }
        public string BySetPos { get { return Part("BYSETPOS"); } }
        public string WeekStart { get { return Part("WKST"); } }
    }

    public class vAlarm : CalendarComponent
    {
        public PDITrigger Trigger { get { return Value<PDITrigger>("TRIGGER"); } }
    }

    public class vEvent : CalendarComponent, IRecurrenceComponent
    {
        public PDITextValue Uid { get { return Value<PDITextValue>("UID"); } }
        public PDITextValue Summary { get { return Value<PDITextValue>("SUMMARY"); } }
        public PDITextValue Description { get { return Value<PDITextValue>("DESCRIPTION"); } }
        public PDITextValue Location { get { return Value<PDITextValue>("LOCATION"); } }
        public PDIInteger Sequence { get { return Value<PDIInteger>("SEQUENCE"); } }
        public PDIDateTime DateTimeStart { get { return Value<PDIDateTime>("DTSTART"); } }
        public PDIDateTime DateTimeEnd { get { return Value<PDIDateTime>("DTEND"); } }
        public PDIDateTime DateTimeCreated { get { return Value<PDIDateTime>("CREATED"); } }
        public PDIDateTime LastModified { get { return Value<PDIDateTime>("LAST-MODIFIED"); } }
        public PDIDateTime RecurrenceId { get { return Value<PDIDateTime>("RECURRENCE-ID"); } }

        /// <summary>The EXDATE values, one per deleted occurrence (a line may list several).</summary>
        public PDIDateTime[] ExceptionDates
        {
            get
            {
                return Lines.Where(l => l.Name == "EXDATE").SelectMany(l => l.Value.Split(',').Select(v =>
                {
                    var date = new PDIDateTime();
                    date.Set(new ContentLine { Name = l.Name, Parameters = l.Parameters, Value = v });
                    return date;
                })).ToArray();
            }
        }

        public PDICalAddress[] Attendee { get { return All<PDICalAddress>("ATTENDEE"); } }
        public vAlarm[] Alarms { get { return Components<vAlarm>("VALARM"); } }
    }

    public class StandardTimeZone : CalendarComponent, IRecurrenceComponent
    {
        public PDIDateTime DateTimeStart { get { return Value<PDIDateTime>("DTSTART"); } }
        public PDITimeZone TimeZoneOffsetTo { get { return Line("TZOFFSETTO") == null ? null : Value<PDITimeZone>("TZOFFSETTO"); } }
    }

    public class DaylightTimeZone : StandardTimeZone
    {
    }

    public class vTimeZone : CalendarComponent
    {
        public PDITextValue TimeZoneId { get { return Value<PDITextValue>("TZID"); } }
        public PDITextValue TimeZoneName { get { return Value<PDITextValue>("X-LIC-LOCATION"); } }
        public StandardTimeZone[] Standard { get { return Components<StandardTimeZone>("STANDARD"); } }
        public DaylightTimeZone[] Daylight { get { return Components<DaylightTimeZone>("DAYLIGHT"); } }
    }

    /// <summary>A VCALENDAR read from a stream.</summary>
    public class iCalendar : CalendarComponent
    {
        public PDITextValue Method { get { return Value<PDITextValue>("METHOD"); } }
        public vEvent[] Events { get { return Components<vEvent>("VEVENT"); } }
        public vTimeZone[] TimeZones { get { return Components<vTimeZone>("VTIMEZONE"); } }

        /// <summary>Reads the calendar from the stream's position on; the stream stays open.</summary>
        public void Load(Stream stream)
        {
            string text = new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd();
            text = text.Replace("\r\n ", "").Replace("\r\n\t", "").Replace("\n ", "").Replace("\n\t", "");
            var open = new Stack<CalendarComponent>();
            open.Push(this);
            bool inCalendar = false;
            foreach (string raw in text.Split('\n'))
            {
                string row = raw.TrimEnd('\r');
                if (row.Length == 0) continue;
                ContentLine line = ContentLine.Parse(row);
                string block = line.Value.Trim().ToUpperInvariant();
                if (line.Name == "BEGIN" && block == "VCALENDAR" && !inCalendar) { inCalendar = true; continue; }
                if (line.Name == "BEGIN")
                {
                    var child = new CalendarComponent();
                    open.Peek().Children.Add(new KeyValuePair<string, CalendarComponent>(block, child));
                    open.Push(child);
                }
                else if (line.Name == "END") { if (open.Count > 1) open.Pop(); }
                else open.Peek().Lines.Add(line);
            }
        }
    }
}
