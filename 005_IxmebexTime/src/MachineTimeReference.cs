using System;
using Ixmebex.Helpers;
using Ixmebex.UI;
using System.Xml;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Ixmebex.Time {
  /// <summary>
  /// ----------------------------------------
  /// A Class providing a potable system time reference.
  /// -----------------------------------------
  /// It provides mechanisms to get dates and times in UTC and QPC. It implements quite a number of 
  /// methods from DateTime (including the extra attribute QPCDATE which is a high-resolution time 
  /// in QPC format) to be as easy to use.
  /// It also provides utilities to resync the UTC clock with other sources (like the NavSim NSH
  /// card) and to approximate PTP times and reference.
  /// </summary>
  [Serializable]
  public class MachineTimeReference {

    /// <summary>
    /// Field which indicates if thi time reference is valid.
    /// </summary>
    private bool m_bIsValid;

    /// <summary>
    /// Field to indicate the offset with another PC
    /// </summary>
    private double m_PCtoPCTimeOffsetSeconds;

    /// <summary>
    /// The offset between the machine and the Ixmebex system
    /// The values of the offset (UTC plus this Offset) instead at the 
    /// Ixmebex System is ahead time by X seconds
    /// </summary>
    private double m_PTPOffsetSeconds;

    /// <summary>
    /// Qery the native performance counter
    /// </summary>
    /// <param name="lpPerformanceCount">The curent value in native counts</param>
    /// <returns>True = success False = Failure</returns>
    [DllImport("KERNEL32")]
    private static extern bool QueryPerformanceCounter(
         out long lpPerformanceCount);

    /// <summary>
    /// Query the native performance frequency
    /// </summary>
    /// <param name="lpFrequency">The number of native counts per second</param>
    /// <returns>True = success False = Failure</returns>
    [DllImport("Kernel32.dll")]
    private static extern bool QueryPerformanceFrequency(
        out long lpFrequency);


    /// <summary>
    /// Field which indicates the reference value of the performance counter frequency
    /// </summary>
    private long m_nFrequencyReference = -1;

    /// <summary>
    /// Field which indicates the reference value of the QPC counter 
    /// </summary>
    private long m_nCounterReference = -1;

    /// <summary>
    /// Field which indicates the refence value of the Universal Coordinated Time
    /// </summary>
    private DateTime m_UTCReference = DateTime.MinValue;

    /// <summary>
    /// Field which indicates the way the time was referenced
    /// </summary>
    private ETimeSource m_TimeSource = ETimeSource.Undefined;

    /// <summary>
    /// Property reader and writer to get/set the performance counter frequency reference
    /// </summary>
    [XmlElement("FRef")]
    public long FrequencyReference {
      get { return m_nFrequencyReference; }
      set { m_nFrequencyReference = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the performance counter reference
    /// </summary>
    [XmlElement("CRef")]
    public long CounterReference {
      get { return m_nCounterReference; }
      set { m_nCounterReference = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the Universal Coordinated Time reference
    /// </summary>
    [XmlElement("UTC")]
    public DateTime UTCReference {
      get { return m_UTCReference; }
      set { m_UTCReference = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the offset in seconds of another PC
    /// </summary>
    [XmlElement("PCOff")]
    public double PCtoPCTimeOffsetSeconds {
      get { return m_PCtoPCTimeOffsetSeconds; }
      set { m_PCtoPCTimeOffsetSeconds = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the valid flag
    /// </summary>
    [XmlElement("Valid")]
    public bool IsValid {
      get { return m_bIsValid; }
      set { m_bIsValid = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the time source
    /// </summary>
    [ XmlElement( "TSrc" ) ]
    public ETimeSource TimeSource {
      get { return m_TimeSource; }
      set { m_TimeSource = value; }
    }

    /// <summary>
    /// Property reader and writer to get/set the time offset to 
    /// the Ixmebex time
    /// </summary>
    [ XmlElement( "PTPOff" ) ]
    public double PTPOffsetSeconds {
      get { return m_PTPOffsetSeconds; }
      set { m_PTPOffsetSeconds = value; }
    }

    /// <summary>
    /// Constructor by defaults. Just to avoid the possibility (if constructed with the 
    /// default constructor) to crash clients trying to retrieve a valid tme by calling 
    /// InitializeFromMachine
    /// </summary>
    public MachineTimeReference() {
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="value">The machine reference to be copied</param>
    public MachineTimeReference(MachineTimeReference value) {
      IsValid = value.IsValid;
      FrequencyReference = value.FrequencyReference;
      CounterReference = value.CounterReference;
      UTCReference = value.UTCReference;
      PCtoPCTimeOffsetSeconds = value.PCtoPCTimeOffsetSeconds;
      TimeSource = value.TimeSource;
      PTPOffsetSeconds = value.PTPOffsetSeconds;
    }

    /// <summary>
    /// Method which initializes the reference fields from the machine itself
    /// </summary>
    public void InitializeReferenceFieldsFromMachine() {

      long lFrequency = 0;
      long lCounter = 0;

      // Nothing is changed when the frequency cannot be read, so IsValid keeps its previous value
      // and an unset reference keeps returning MinValue.
      if (QueryPerformanceFrequency(out lFrequency)) {
        m_nFrequencyReference = lFrequency;

        //
        // Initialize with the reference
        //
        QueryPerformanceCounter(out lCounter);
        m_nCounterReference = lCounter;

        // The ticks are rewrapped with DateTimeKind.Utc so the stored reference is marked UTC.
        UTCReference = new DateTime(DateTime.UtcNow.Ticks,
          System.DateTimeKind.Utc);

        // A fresh machine snapshot drops any offset to another PC; PTPOffsetSeconds and TimeSource
        // are left as they were.
        PCtoPCTimeOffsetSeconds = 0;
        IsValid = true;
      }
    }

    /// <summary>
    /// Method which retrieves the DateTime (in UTC) for the (adapted) resynchronized reference
    /// </summary>
    /// <returns>The computed DateTime</returns>
    public QPCDateTime GetDateTime() {
      // An invalid reference yields QPCDateTime.MinValue rather than an exception, so callers must
      // check for it.
      QPCDateTime preturn = QPCDateTime.MinValue;

      if (IsValid) {
        preturn = GetQPCTimeWithoutPCToPCOffset();

        //
        // Apply the offset
        //
        long lTick = 10000000;
        // The offset to another PC is applied after the counter-based time, converted with
        // rounding at 10,000,000 ticks per second; 0.25 s adds 2,500,000 ticks. A NaN offset,
        // which LoadXML uses as its default, is kept out of this conversion.
        if (!Double.IsNaN(PCtoPCTimeOffsetSeconds)) {
          TimeSpan span = new TimeSpan(
            (long)Math.Round(PCtoPCTimeOffsetSeconds * lTick)
          );
          preturn += span;
        }
      }
      return preturn;
    }

    /// <summary>
    /// Gets the  QPC time without taking into account the offset with another PC (if defined)
    /// </summary>
    /// <returns>The UTC time plus the offset of this machine</returns>
    public QPCDateTime GetQPCTimeWithoutPCToPCOffset() {
      QPCDateTime QPCdtm = QPCDateTime.MinValue;
      if (IsValid) {

        //
        // Compute the DateTime
        //
        long lCounter;
        QueryPerformanceCounter(out lCounter);
        // Elapsed seconds since the reference snapshot: counts since CounterReference divided by
        // counts per second. Example: 3,000,000 counts at a FrequencyReference of 10,000,000 gives
        // 0.3 s. Only IsValid guards this, so a reference loaded as valid with a
        // FrequencyReference of 0 or -1 divides by it unchecked.
        double delta = (double)(lCounter - CounterReference) /
          FrequencyReference;

        //
        // Compute this in tick
        //
        long TicksPerSec = 10000000;
        // DateTime ticks are 100 ns, so 10,000,000 per second; 0.3 s becomes 3,000,000 ticks.
        // Rounding rather than truncating keeps the error within half a tick.
        long delta_ticks = (long)Math.Round(delta * TicksPerSec);

        QPCdtm = new QPCDateTime(UTCReference.AddTicks(delta_ticks));
      }
      return QPCdtm;
    }

    /// <summary>
    /// Method to retrieve the UTC time of the machine in OADate
    /// </summary>
    /// <returns></returns>
    public double GetDATE() {
      return this.GetDateTime().ToOADate();
    }

    /// <summary>
    /// Gets the fast QPC time to the best resolution available.
    /// </summary>
    /// <returns>The QPCDateTime</returns>
    public QPCDateTime GetQPCTime() {
      return this.GetDateTime();
    }

    /// <summary>
    /// Method to compare two references
    /// </summary>
    /// <param name="obj">The object to be quality tested</param>
    /// <returns>True if both objects are the same</returns>
    public override bool Equals(object obj) {
      bool preturn = false;
      // The exact type must match, so an instance of a derived class never equals a base instance
      // with the same fields.
      if (obj == null || GetType() != obj.GetType()) {
        return preturn;
      }

      MachineTimeReference other =
        obj as MachineTimeReference;

      if (other != default(MachineTimeReference)) {
        //
        // Be as fast at possible...
        //
        if (this.IsValid.Equals(other.IsValid)) {
          if (this.FrequencyReference.Equals(other.FrequencyReference)) {
            if (this.CounterReference.Equals(other.CounterReference)) {
              if (this.UTCReference.Equals(other.UTCReference)) {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// overridden method to support a code equivalent to a == b when a and b are switching
    /// from different values to the same value. This is particularly when managing the time
    /// resynchronization method
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode() {
      // The hash comes from object identity, so references that compare equal can still hash
      // differently; as dictionary keys or in hash sets they behave as distinct.
      return base.GetHashCode();
    }

    /// <summary>
    /// Mehod to manage == operator
    /// </summary>
    /// <param name="lhs">left operand</param>
    /// <param name="rhs">right operand</param>
    /// <returns>true is equal false otherwise</returns>
    static public bool operator ==(MachineTimeReference lhs, MachineTimeReference rhs) {
      bool preturn = false;
      //
      // between null values
      //
      bool bNullLHS =
        (object.ReferenceEquals(lhs, default(MachineTimeReference)));
      bool bNullRHS =
        (object.ReferenceEquals(rhs, default(MachineTimeReference)));

      // Two nulls are equal, and null against an instance is not; only two instances go through
      // Equals.
      if (bNullLHS && bNullRHS) {
        preturn = true;
      } else if (!bNullLHS && !bNullRHS) {  //no null value
        if (lhs.Equals(rhs)) {
          preturn = true;
        } else {
          preturn = false;
        }
      } else {
        preturn = false;
      }
      return preturn;
    }

    /// <summary>
    /// Mehod to manage != operator
    /// </summary>
    /// <param name="lhs">left operand</param>
    /// <param name="rhs">right operand</param>
    /// <returns>true is different false otherwise</returns>
    static public bool operator !=(MachineTimeReference lhs, MachineTimeReference rhs) {
      bool preturn = false;
      //
      // between null values
      //
      bool bNullLHS =
        (object.ReferenceEquals(lhs, default(MachineTimeReference)));
      bool bNullRHS =
        (object.ReferenceEquals(rhs, default(MachineTimeReference)));

      // This mirrors operator == exactly, so the two operators must be changed together to stay
      // opposites.
      if (bNullLHS && bNullRHS) {
        preturn = false;
      } else if (!bNullLHS && !bNullRHS) {  //no null value
        if (lhs.Equals(rhs)) {
          preturn = false;
        } else {
          preturn = true;
        }
      } else {
        preturn = true;
      }
      return preturn;
    }

    /// <summary>
    /// Method to print the status of this reference
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      return string.Format("IsValid={0}, Freq={1}, Counter={2}, UTC={3}, TimeSource={4}, PTPOffsetSeconds={5}",
        IsValid.ToString(), FrequencyReference.ToString(),
        CounterReference.ToString(), UTCReference.ToString(), TimeSource.ToString(),
        PTPOffsetSeconds.ToString());
    }

    /// <summary>
    /// Method to approximate a PTP time to a QPC time
    /// The method is imperfect as the exact conversion cannot be 
    /// done but we can at least approximate the value. This function
    /// uses the constant offset between the two clocks without 
    /// updating it.
    /// </summary>
    /// <param name="ptpTime">The PTP time to be converted</param>
    /// <returns>The equivalent QPC time</returns>
    public QPCDateTime ApproximatePTPToQPCTime(PTPDateTime ptpTime) {
      // Subtracting the offset undoes ApproximateQPCToPTPTime. Here the seconds are truncated
      // toward zero, unlike the rounding used for the PC-to-PC offset. Example: an offset of 1.5 s
      // removes 15,000,000 ticks.
      QPCDateTime qpcTime = new QPCDateTime(
        ptpTime.Ticks - (long)(1.0E7 * this.PTPOffsetSeconds),
        ptpTime.Kind);
      qpcTime.IsValid = ptpTime.IsValid;

      return qpcTime;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Method to approximate a QPC time to a PTP time
    /// The method is imperfect as the exact conversion cannot be 
    /// done but we can at least approximate the value. This function
    /// uses the constant offset between the two clocks without 
    /// updating it.
    /// </summary>
    /// <param name="qpcTime">The QPC time to be converted</param>
    /// <returns>The equivalent PTP time</returns>
    public PTPDateTime ApproximateQPCToPTPTime(QPCDateTime qpcTime) {
      // The PTP clock is taken as QPC time plus PTPOffsetSeconds; 1.0E7 converts seconds to 100 ns
      // ticks. The validity flag is copied across so an invalid input stays marked invalid.
      PTPDateTime ptpTime = new PTPDateTime(
        qpcTime.Ticks + (long)(1.0E7 * this.PTPOffsetSeconds),
        qpcTime.Kind);
      ptpTime.IsValid = qpcTime.IsValid;

      return ptpTime;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// Method to approximate the PTP time from the QPCDateTime
    /// </summary>
    /// <returns>The approximate PTPTime</returns>
    public PTPDateTime GetApproximatePTPTime() {
      // This includes the PC-to-PC offset before the PTP offset is added, so both offsets reach
      // the result.
      QPCDateTime qpcTime = GetQPCTime();
      PTPDateTime ptpTime = new PTPDateTime(
        qpcTime.Ticks + (long)(1.0E7 * this.PTPOffsetSeconds),
        qpcTime.Kind);
      ptpTime.IsValid = qpcTime.IsValid;

      return ptpTime;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Saves the class to XML
    /// </summary>
    /// <param name="doc">The xml document containing the data (used to preserve
    /// XML code indentation)</param>
    /// <param name="parent">The element the structure is appended to</param>
    /// <param name="name">The name of the structure in XML</param>
    public void SaveXML(XmlDocument doc, XmlElement parent, string name) {

      // The new element is appended to the parent before its attributes are written. Attribute
      // names match the XmlElement names on the properties so that both formats use the same keys.
      XmlElement elem = doc.CreateElement(name);
      parent.AppendChild(elem);

      XMLHelper.SaveAttribute(ref doc, ref elem,
        "FRef", FrequencyReference);
      XMLHelper.SaveAttribute(ref doc, ref elem,
        "CRef", CounterReference);
      XMLHelper.SaveAttribute(ref doc, ref elem,
        "UTC", UTCReference);
      XMLHelper.SaveAttribute(ref doc, ref elem,
        "PCOff", PCtoPCTimeOffsetSeconds);
      XMLHelper.SaveAttribute(ref doc, ref elem,
        "Valid", IsValid);
      XMLHelper.SaveEnumAttribute<ETimeSource>(ref doc, ref elem,
        "TSrc", TimeSource);
      XMLHelper.SaveAttribute(ref doc, ref elem,
        "PTPOff", PTPOffsetSeconds);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Load the class from XML
    /// </summary>
    /// <param name="parent">The xml node containing the data</param>
    /// <param name="name">The name of the structure in XML</param>
    /// <returns>True if the load is a success false otherwise </returns>
    public bool LoadXML(XmlElement parent, string name) {

      bool preturn = false;
      XmlNodeList nodelist = parent.GetElementsByTagName(name);
      if (nodelist != null) {
        // Loading succeeds only when exactly one element has the given name. The search includes
        // all descendants, so a nested element with the same name makes the count differ from one
        // and the load fail. In that case all fields are left unchanged.
        if (nodelist.Count == 1) {
          XmlElement elem = nodelist[0] as XmlElement;
          if (elem != null) {
            // A missing attribute falls back to an invalid marker: -1 for the counts, MinValue for
            // UTC, NaN for the offsets, false for the flag and Undefined for the source. A present
            // Valid="true" still marks the reference valid even if other attributes were
            // defaulted.
            FrequencyReference = XMLHelper.LoadAttribute(
              elem, "FRef", (long)-1);
            CounterReference = XMLHelper.LoadAttribute(
              elem, "CRef", (long)-1);
            UTCReference = XMLHelper.LoadAttribute(
              elem, "UTC", DateTime.MinValue);
            PCtoPCTimeOffsetSeconds = XMLHelper.LoadAttribute(
              elem, "PCOff", Double.NaN);
            IsValid = XMLHelper.LoadAttribute(
              elem, "Valid", false);
            TimeSource = XMLHelper.LoadEnumAttribute<ETimeSource>(
              elem, "TSrc", ETimeSource.Undefined);
            PTPOffsetSeconds = XMLHelper.LoadAttribute(
              elem, "PTPOff", Double.NaN);

            preturn = true;
          }
        }
      }
      return preturn;
    }
  }
}
