// Stand-in for Java.Util's Locale, TimeZone and Calendar as the app calls them: the default
// locale from the current culture, the local time zone, and a calendar over local time.
using System;
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale
    {
        private readonly string _name;

        private Locale(string name)
        {
            _name = name;
        }

        /// <summary>The current culture as Java names it, e.g. "en_US" (en_US when the culture
        /// is the invariant one).</summary>
        public static Locale Default
        {
            get
            {
                var name = CultureInfo.CurrentCulture.Name;
                return new Locale(name.Length == 0 ? "en_US" : name.Replace('-', '_'));
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public sealed class TimeZone
    {
        private TimeZone(TimeZoneInfo zone)
        {
            Zone = zone;
        }

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        internal TimeZoneInfo Zone { get; }
    }

    public sealed class Calendar
    {
        private readonly TimeZoneInfo _zone;

        private DateTime _time;

        private Calendar(TimeZoneInfo zone)
        {
            _zone = zone;
            _time = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone);
        }

        /// <summary>The instant in milliseconds since 1970-01-01 UTC.</summary>
        public long TimeInMillis => new DateTimeOffset(DateTime.SpecifyKind(_time, DateTimeKind.Unspecified), _zone.GetUtcOffset(_time)).ToUnixTimeMilliseconds();

        public static Calendar GetInstance(TimeZone zone)
        {
            return new Calendar(zone.Zone);
        }

        public void Set(CalendarField field, int value)
        {
            switch (field)
            {
                case CalendarField.HourOfDay:
                    _time = _time.Date.AddHours(value).AddMinutes(_time.Minute).AddSeconds(_time.Second).AddMilliseconds(_time.Millisecond);
                    break;
                case CalendarField.Minute:
                    _time = _time.AddMinutes(value - _time.Minute);
                    break;
                case CalendarField.Second:
                    _time = _time.AddSeconds(value - _time.Second);
                    break;
            }
        }
    }

    public enum CalendarField
    {
        HourOfDay = 11,
        Minute = 12,
        Second = 13
    }
}
