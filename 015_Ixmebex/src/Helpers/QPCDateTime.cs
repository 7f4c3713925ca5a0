/*
 * Two value types that each hold a tick count, a DateTimeKind and a validity flag, and rebuild a
 * DateTime from the ticks and kind on demand. Equality and hashing look at Ticks alone, so kind
 * and validity never affect comparisons. Adding a TimeSpan keeps the kind and carries the validity
 * flag over.
 */
namespace Ixmebex.Helpers {
    using System;

    /// <summary>
    /// A DateTime read from the workstation's performance counter (QPC), with a validity flag.
    /// </summary>
    [Serializable]
    public struct QPCDateTime {
        /// <summary>
        /// Built valid by the constructor, then marked invalid by the initializer. Because ==
        /// compares ticks only, a valid time holding zero ticks equals MinValue, so IsValid is what
        /// tells them apart.
        /// </summary>
        public static readonly QPCDateTime MinValue = new QPCDateTime(DateTime.MinValue.Ticks, DateTimeKind.Unspecified) { IsValid = false };

        public QPCDateTime(DateTime dt) : this(dt.Ticks, dt.Kind) { }

        /// <summary>
        /// Chaining to this() gives every auto-property a default first, which a struct constructor
        /// needs before assigning them.
        /// </summary>
        public QPCDateTime(long ticks, DateTimeKind kind) : this() {
            Ticks = ticks;
            Kind = kind;
            IsValid = true;
        }

        public long Ticks { get; private set; }
        public DateTimeKind Kind { get; private set; }
        public bool IsValid { get; set; }
        public DateTime DateTime { get { return new DateTime(Ticks, Kind); } }

        public double ToOADate() { return DateTime.ToOADate(); }

        /// <summary>
        /// An invalid operand stays invalid: MinValue + 1 s gives Ticks 10,000,000 with IsValid
        /// false.
        /// </summary>
        public static QPCDateTime operator +(QPCDateTime t, TimeSpan s) { return new QPCDateTime(t.Ticks + s.Ticks, t.Kind) { IsValid = t.IsValid }; }
        /// <summary>
        /// A Utc and a Local value with the same ticks compare equal, though they denote different
        /// instants.
        /// </summary>
        public static bool operator ==(QPCDateTime a, QPCDateTime b) { return a.Ticks == b.Ticks; }
        public static bool operator !=(QPCDateTime a, QPCDateTime b) { return a.Ticks != b.Ticks; }
        public override bool Equals(object obj) { return obj is QPCDateTime && this == (QPCDateTime)obj; }
        public override int GetHashCode() { return Ticks.GetHashCode(); }
        /// <summary>
        /// The "o" round-trip format ends in Z for Utc, in the local offset for Local, and in
        /// nothing for Unspecified.
        /// </summary>
        public override string ToString() { return DateTime.ToString("o"); }
    }

    /// <summary>
    /// A DateTime on the PTP (network master) clock, with a validity flag. MinValue means "now"
    /// to the ports' scheduled Transmit.
    /// </summary>
    [Serializable]
    public struct PTPDateTime {
        public static readonly PTPDateTime MinValue = new PTPDateTime(DateTime.MinValue.Ticks, DateTimeKind.Unspecified) { IsValid = false };

        public PTPDateTime(DateTime dt) : this(dt.Ticks, dt.Kind) { }

        public PTPDateTime(long ticks, DateTimeKind kind) : this() {
            Ticks = ticks;
            Kind = kind;
            IsValid = true;
        }

        public long Ticks { get; private set; }
        public DateTimeKind Kind { get; private set; }
        public bool IsValid { get; set; }
        public DateTime DateTime { get { return new DateTime(Ticks, Kind); } }

        /// <summary>
        /// The same rules apply as for QPCDateTime: kind and validity carry over, and equality is
        /// by ticks only.
        /// </summary>
        public static PTPDateTime operator +(PTPDateTime t, TimeSpan s) { return new PTPDateTime(t.Ticks + s.Ticks, t.Kind) { IsValid = t.IsValid }; }
        public static bool operator ==(PTPDateTime a, PTPDateTime b) { return a.Ticks == b.Ticks; }
        public static bool operator !=(PTPDateTime a, PTPDateTime b) { return a.Ticks != b.Ticks; }
        public override bool Equals(object obj) { return obj is PTPDateTime && this == (PTPDateTime)obj; }
        public override int GetHashCode() { return Ticks.GetHashCode(); }
        public override string ToString() { return DateTime.ToString("o"); }
    }
}
