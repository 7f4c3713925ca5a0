namespace Ixmebex.Helpers {
    using System;

    /// <summary>
    /// The time shared by all instruments of a system (UTC when synchronised), in DateTime ticks.
    /// MinValue and MaxValue are sentinels meaning no time; a converted time that could not be
    /// had is MinValue with IsValid false.
    /// </summary>
    [Serializable]
    public struct CommonTime {
        public static readonly CommonTime MinValue = new CommonTime(DateTime.MinValue.Ticks) { IsValid = false };
        public static readonly CommonTime MaxValue = new CommonTime(DateTime.MaxValue.Ticks) { IsValid = false };

        public CommonTime(long ticks) : this() {
            Ticks = ticks;
            IsValid = true;
        }

        public long Ticks { get; private set; }
        public bool IsValid { get; set; }

        public DateTime DateTime { get { return new DateTime(Ticks, DateTimeKind.Utc); } }
        public int Year { get { return DateTime.Year; } }
        public int Month { get { return DateTime.Month; } }
        public int Day { get { return DateTime.Day; } }
        public int Hour { get { return DateTime.Hour; } }
        public int Minute { get { return DateTime.Minute; } }
        public int Second { get { return DateTime.Second; } }

        public static bool operator ==(CommonTime a, CommonTime b) { return a.Ticks == b.Ticks; }
        public static bool operator !=(CommonTime a, CommonTime b) { return a.Ticks != b.Ticks; }
        public override bool Equals(object obj) { return obj is CommonTime && this == (CommonTime)obj; }
        public override int GetHashCode() { return Ticks.GetHashCode(); }
        public override string ToString() { return DateTime.ToString("o"); }
    }
}
