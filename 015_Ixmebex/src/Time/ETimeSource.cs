namespace Ixmebex.Time {
  /// <summary>
  /// The methods we can use to retrieve the time.
  /// Note that some of these methods are software side only and some need hardware 
  /// and/or driver dependancies (like accessign the ixmebex NSH time card to 
  /// retrieve the time).
  /// 
  /// Methods which are not yet supported at all are not in the list.
  /// 
  /// </summary>
  public enum ETimeSource : int {
    /// <summary>
    /// Negative values are not real sources. Undefined is the default used for a fresh or unloaded
    /// reference.
    /// </summary>
    SerialUTC = -2,

    /// <summary>
    /// An error has occured if we read this type
    /// </summary>
    Undefined = -1,

    /// <summary>
    /// Get time from the local clock. (time.GetTime)
    /// </summary>
    Internal = 0,

    /// <summary>
    /// Get time from the NSH200 XP PCI card - TOD chip
    /// </summary>
    NSHwithTOD = 2,

    /// <summary>
    /// Get time from the NSH200 XP PCI card - Oscillator
    /// </summary>
    NSH = 3,

    /// <summary>
    /// The names the PTP client's clock stratum is read under (TimeReference.GetStratum casts the
    /// stratum to this enum): 0 is the worst level, the local clock only; 1 a primary reference
    /// traceable to UTC; None is no usable source.
    /// </summary>
    eTimeSourceLocal = Internal,
    eTimeSourceUTC = 1,
    eTimeSourceNone = Undefined
  };
}
