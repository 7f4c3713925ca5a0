namespace Ixmebex.Helpers {
    using System;
    using System.Diagnostics;

    /// <summary>
    /// A time in 100 ns ticks on the clock of one time originator: 0 is common time, 1 is this
    /// workstation, -1 an unknown clock. MinValue and MaxValue are sentinels meaning no time.
    /// </summary>
    [Serializable]
    public struct InstrumentTime {
        public static readonly InstrumentTime MinValue = new InstrumentTime(DateTime.MinValue.Ticks, -1);
        public static readonly InstrumentTime MaxValue = new InstrumentTime(DateTime.MaxValue.Ticks, -1);

        public InstrumentTime(long ticks, long originator) {
            Ticks = ticks;
            Originator = originator;
        }

        public long Ticks { get; private set; }
        public long Originator { get; private set; }

        public static bool operator ==(InstrumentTime a, InstrumentTime b) { return a.Ticks == b.Ticks && a.Originator == b.Originator; }
        public static bool operator !=(InstrumentTime a, InstrumentTime b) { return !(a == b); }
        public static bool operator <(InstrumentTime a, InstrumentTime b) { return a.Ticks < b.Ticks; }
        public static bool operator >(InstrumentTime a, InstrumentTime b) { return a.Ticks > b.Ticks; }
        public override bool Equals(object obj) { return obj is InstrumentTime && this == (InstrumentTime)obj; }
        public override int GetHashCode() { return Ticks.GetHashCode() ^ Originator.GetHashCode(); }
        public override string ToString() { return Ticks + "@" + Originator; }

        /// <summary>
        /// Takes the ticks as workstation time; the sentinels map to the workstation sentinels.
        /// </summary>
        public static explicit operator PCInstrumentTime(InstrumentTime t) {
            if (t == MinValue) return PCInstrumentTime.MinValue;
            if (t == MaxValue) return PCInstrumentTime.MaxValue;
            return new PCInstrumentTime(t.Ticks);
        }

        public static explicit operator InstrumentTime(PCInstrumentTime t) {
            if (t == PCInstrumentTime.MinValue) return MinValue;
            if (t == PCInstrumentTime.MaxValue) return MaxValue;
            return new InstrumentTime(t.Ticks, PCInstrumentTime.Originator);
        }
    }

    /// <summary>
    /// A time on this workstation's own clock (originator 1): the high-resolution performance
    /// counter in 100 ns ticks, so it never steps when the wall clock is set.
    /// </summary>
    [Serializable]
    public struct PCInstrumentTime {
        public const long Originator = 1;
        public static readonly PCInstrumentTime MinValue = new PCInstrumentTime(DateTime.MinValue.Ticks);
        public static readonly PCInstrumentTime MaxValue = new PCInstrumentTime(DateTime.MaxValue.Ticks);

        /// <summary>Ticks added to the workstation clock to give UTC, taken once at start.</summary>
        public static readonly long InitialCommonTimeOffsetTicks;
        /// <summary>Ticks added to the workstation clock to give time since 1970-01-01 UTC (the PTP epoch).</summary>
        public static readonly long RefTicks;

        static PCInstrumentTime() {
            long now = Now.Ticks;
            InitialCommonTimeOffsetTicks = DateTime.UtcNow.Ticks - now;
            RefTicks = InitialCommonTimeOffsetTicks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        }

        public PCInstrumentTime(long ticks) {
            Ticks = ticks;
        }

        public long Ticks { get; private set; }

        public static PCInstrumentTime Now {
            get {
                long ts = Stopwatch.GetTimestamp(), f = Stopwatch.Frequency;
                return new PCInstrumentTime(ts / f * TimeSpan.TicksPerSecond + ts % f * TimeSpan.TicksPerSecond / f);
            }
        }

        public static PCInstrumentTime operator +(PCInstrumentTime t, TimeSpan s) { return new PCInstrumentTime(t.Ticks + s.Ticks); }
        public static PCInstrumentTime operator -(PCInstrumentTime t, TimeSpan s) { return new PCInstrumentTime(t.Ticks - s.Ticks); }
        public static TimeSpan operator -(PCInstrumentTime a, PCInstrumentTime b) { return TimeSpan.FromTicks(a.Ticks - b.Ticks); }
        public static bool operator ==(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks == b.Ticks; }
        public static bool operator !=(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks != b.Ticks; }
        public static bool operator <(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks < b.Ticks; }
        public static bool operator >(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks > b.Ticks; }
        public static bool operator <=(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks <= b.Ticks; }
        public static bool operator >=(PCInstrumentTime a, PCInstrumentTime b) { return a.Ticks >= b.Ticks; }
        public override bool Equals(object obj) { return obj is PCInstrumentTime && this == (PCInstrumentTime)obj; }
        public override int GetHashCode() { return Ticks.GetHashCode(); }
        public override string ToString() { return Ticks + "@1"; }
    }
}
