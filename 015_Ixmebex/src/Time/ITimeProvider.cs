namespace Ixmebex.Time {
    using Ixmebex.Helpers;

    /// <summary>
    /// The clock the ports time-stamp received data with and schedule transmissions against.
    /// </summary>
    public interface ITimeProvider {
        QPCDateTime GetQPCTime();
        PTPDateTime GetPTPTime();
    }

    /// <summary>
    /// Converts between instrument, workstation and common time. Times that cannot be converted
    /// come back as MinValue.
    /// </summary>
    public interface ITimeConverter {
        PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn);
        PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn);
        InstrumentTime ConvertToInstrumentTime(CommonTime timeIn, long timeOriginUID);
        InstrumentTime ConvertToInstrumentTime(InstrumentTime timeIn, long timeOriginUID);
        InstrumentTime ConvertToInstrumentTime(PCInstrumentTime timeIn, long timeOriginUID);
        CommonTime ConvertToCommonTime(InstrumentTime instTime);
        CommonTime ConvertToCommonTime(PCInstrumentTime instTime);
        CommonTime GetApproximateCommonTime();
    }

    /// <summary>
    /// Asks a registered time originator for its current instrument-to-common time offset; the
    /// originator answers through TimeReference.NewTimeOffsetHandler.
    /// </summary>
    public delegate void RequestTimeOffsetFromTimeOriginatorDelegate();
}
