/*
 * Holds one admittance test's self-calibration results, one element's measurement results and
 * build data, and grades each value as pass, warning or fail against limit bands. SetTestCriteria
 * turns a type string, or type and revision numbers, into a criteria code in m_nTestCriteria, then
 * rebuilds both limit sets from that code. bSetCalibration and bSetMeasurement store values and
 * grade them against whatever limits are current at that moment, so the criteria must be set
 * first. The matching bGet methods copy stored values out through pointers only once the matching
 * valid flag is set. The class derives from Form, and its Dispose override runs ReleaseResources
 * before base disposal.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AdmittanceTestRegs
{
  /// <summary>
  /// Every stored value starts at -1 and every status at eInit, so unset results are recognisable;
  /// limit fields keep the 0.0 field default until SetTestCriteria fills them.
  /// </summary>
  public class CAdmittanceTestRegs : Form
  {
    protected bool m_bInitialised;
    protected int m_nReserved1;
    protected int m_nReserved2;
    protected int m_nReserved3;
    /// <summary>
    /// Set by bSetCalibration; it gates both bGetCalibration and bGetScalingValues.
    /// </summary>
    protected bool m_bCalibrated;
    /// <summary>
    /// Raw self-calibration results, each paired below with the status its eTest method gave it
    /// when bSetCalibration stored it.
    /// </summary>
    protected double m_dfGainFactor;
    protected double m_dfFreqGainFactor;
    protected double m_dfGainFactorError;
    protected double m_dfTimeFactor;
    protected double m_dfPhaseFactor;
    protected double m_dfLossFactorError;
    protected double m_dfTemperature;
    /// <summary>
    /// Statuses are computed once, at store time, and are not recomputed if the limits change
    /// later.
    /// </summary>
    protected EAdmTestStatus m_eGainFactor;
    protected EAdmTestStatus m_eFreqGainFactor;
    protected EAdmTestStatus m_eGainFactorError;
    protected EAdmTestStatus m_eTimeFactor;
    protected EAdmTestStatus m_ePhaseFactor;
    protected EAdmTestStatus m_eLossFactorError;
    protected EAdmTestStatus m_eTemperature;
    /// <summary>
    /// Set by bSetMeasurement; it gates bGetMeasurement.
    /// </summary>
    protected bool m_bMeasurementValid;
    protected int m_nElement;
    protected double m_dfLossFactor;
    protected double m_dfCapacitance;
    protected double m_dfResonantFreq;
    protected double m_dfResonantG;
    protected double m_dfResonantQ;
    protected double m_dfNonResonanceG;
    /// <summary>
    /// m_eResonance is one combined status covering resonant frequency, resonant G, Q and
    /// non-resonance G.
    /// </summary>
    protected EAdmTestStatus m_eLossFactor;
    protected EAdmTestStatus m_eCapacitance;
    protected EAdmTestStatus m_eResonance;
    protected bool m_bSusceptanceData;
    /// <summary>
    /// Set by bSetBuildData and returned by bGetBuildData, which does not use it as a gate.
    /// </summary>
    protected bool m_bBuildDataValid;
    protected int m_nDay;
    protected int m_nMonth;
    protected int m_nYear;
    protected int m_nSerialNo;
    protected int m_nBatchNo;
    protected string m_szhTypeNo;
    /// <summary>
    /// Self-calibration limits: a value outside [Min, Max] fails, and one inside that band but
    /// outside [Low, High] warns; the error and temperature limits have fewer bounds, as their
    /// eTest methods show.
    /// </summary>
    protected double m_dfGainFactorMax;
    protected double m_dfGainFactorMin;
    protected double m_dfGainFactorHigh;
    protected double m_dfGainFactorLow;
    protected double m_dfFreqGainFactorMax;
    protected double m_dfFreqGainFactorMin;
    protected double m_dfFreqGainFactorHigh;
    protected double m_dfFreqGainFactorLow;
    protected double m_dfTimeFactorMax;
    protected double m_dfTimeFactorMin;
    protected double m_dfTimeFactorHigh;
    protected double m_dfTimeFactorLow;
    protected double m_dfPhaseFactorMax;
    protected double m_dfPhaseFactorMin;
    protected double m_dfPhaseFactorHigh;
    protected double m_dfPhaseFactorLow;
    protected double m_dfTemperatureMax;
    protected double m_dfTemperatureMin;
    protected double m_dfGainFactorErrorMax;
    protected double m_dfGainFactorErrorHigh;
    protected double m_dfLossFactorErrorMax;
    protected double m_dfLossFactorErrorHigh;
    /// <summary>
    /// Criteria code chosen by SetTestCriteria: 0 for an unknown type or revision, 1 to 12 for
    /// recognised ones, and -7 or -8 for some revisions of two types; every limit below is keyed on
    /// it.
    /// </summary>
    protected int m_nTestCriteria;
    protected double m_dfReferenceCap;
    /// <summary>
    /// Measurement limits, using the same Min/Low/High/Max banding as the self-calibration limits.
    /// </summary>
    protected double m_dfLossFactorMin;
    protected double m_dfLossFactorLow;
    protected double m_dfLossFactorHigh;
    protected double m_dfLossFactorMax;
    protected double m_dfCapacitanceMin;
    protected double m_dfCapacitanceLow;
    protected double m_dfCapacitanceHigh;
    protected double m_dfCapacitanceMax;
    /// <summary>
    /// Capacitance spread limits, exposed only through the dfGetCapSpread methods; no method here
    /// grades a spread itself.
    /// </summary>
    protected double m_dfCapSpreadHigh;
    protected double m_dfCapSpreadMax;
    protected int m_nResonanceUpperFreq;
    protected double m_dfResonantFreqMin;
    protected double m_dfResonantFreqLow;
    protected double m_dfResonantFreqHigh;
    protected double m_dfResonantFreqMax;
    protected double m_dfResonantGMin;
    protected double m_dfResonantQMin;
    protected double m_dfResonantQLow;
    protected double m_dfResonantQHigh;
    protected double m_dfResonantQMax;
    protected int m_nNonResonanceUpperFreq;
    protected double m_dfNonResonanceMax;

    /// <summary>
    /// Sets every result to -1 and every status to eInit; limits are left alone until
    /// SetTestCriteria runs.
    /// </summary>
    public CAdmittanceTestRegs()
    {
      // Stays false if any assignment throws, so the finally block disposes the base Form before
      // the exception leaves the constructor.
      bool bConstructed = false;
      try
      {
        this.m_bInitialised = false;
        this.m_nReserved1 = -1;
        this.m_nReserved2 = -1;
        this.m_nReserved3 = -1;
        this.m_bCalibrated = false;
        this.m_dfGainFactor = -1.0;
        this.m_dfFreqGainFactor = -1.0;
        this.m_dfGainFactorError = -1.0;
        this.m_dfTimeFactor = -1.0;
        this.m_dfPhaseFactor = -1.0;
        this.m_dfLossFactorError = -1.0;
        this.m_dfTemperature = -1.0;
        this.m_eGainFactor = EAdmTestStatus.eInit;
        this.m_eFreqGainFactor = EAdmTestStatus.eInit;
        this.m_eGainFactorError = EAdmTestStatus.eInit;
        this.m_eTimeFactor = EAdmTestStatus.eInit;
        this.m_ePhaseFactor = EAdmTestStatus.eInit;
        this.m_eLossFactorError = EAdmTestStatus.eInit;
        this.m_eTemperature = EAdmTestStatus.eInit;
        this.m_bMeasurementValid = false;
        this.m_nElement = -1;
        this.m_dfLossFactor = -1.0;
        this.m_dfCapacitance = -1.0;
        this.m_dfResonantFreq = -1.0;
        this.m_dfResonantQ = -1.0;
        this.m_dfNonResonanceG = -1.0;
        this.m_eLossFactor = EAdmTestStatus.eInit;
        this.m_eCapacitance = EAdmTestStatus.eInit;
        this.m_eResonance = EAdmTestStatus.eInit;
        this.m_bSusceptanceData = false;
        this.m_bBuildDataValid = false;
        this.m_nDay = -1;
        this.m_nMonth = -1;
        this.m_nYear = -1;
        this.m_nSerialNo = -1;
        this.m_nBatchNo = -1;
        // SetMeasurementTestCriteriaLimits resets this to -1 before choosing a value from the
        // criteria code.
        this.m_nNonResonanceUpperFreq = 0;
        // Default reference capacitance; only the type-8221 branch of SetTestCriteria replaces it,
        // and later calls on the same instance do not restore this value.
        this.m_dfReferenceCap = 4.7E-10;
        bConstructed = true;
      }
      finally
      {
        if (!bConstructed)
          base.Dispose(true);
      }
    }

    private void ReleaseResources()
    {
    }

    /// <summary>
    /// Splits a type string into type number, drawing number, revision letter and revision digit,
    /// then hands them to the numeric overload. If neither pattern matches, it returns without
    /// touching m_nTestCriteria or any limit.
    /// </summary>
    public void SetTestCriteria(string szType)
    {
      // The four-field form with a Spare part is tried first. A string with three dashes before
      // the revision would also match the three-field pattern, whose greedy groups would then
      // absorb the extra part.
      Regex regex1 = new Regex("(?<TypeNo>.*)-(?<DrawingNo>.*)-(?<Spare>.*)-(?<revisionletter>[a-zA-Z])(?<revisionnum>\\d)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
      Regex regex2 = new Regex("(?<TypeNo>.*)-(?<DrawingNo>.*)-(?<revisionletter>[a-zA-Z])(?<revisionnum>\\d)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
      Match match;
      // Example: "7828-1234-A0" has only two dashes, so regex1 fails; regex2 yields 7828, 1234,
      // 'A' and 0, which gives criteria code 3.
      if (regex1.IsMatch(szType))
      {
        match = regex1.Match(szType);
      }
      else
      {
        if (!regex2.IsMatch(szType))
          return;
        match = regex2.Match(szType);
      }
      // The revisionletter group matches exactly one letter, so index 0 always exists.
      char[] charArray = match.Groups["revisionletter"].Value.ToCharArray();
      int nRevisionNo = 0;
      int nDrawingNo = 0;
      int nTypeNo = 0;
      // int.TryParse sets its out value to 0 on failure. A non-numeric type therefore becomes 0,
      // which falls to the default branch and leaves criteria 0.
      int.TryParse(match.Groups["TypeNo"].Value, out nTypeNo);
      int.TryParse(match.Groups["DrawingNo"].Value, out nDrawingNo);
      int.TryParse(match.Groups["revisionnum"].Value, out nRevisionNo);
      // The letter is passed as its character code, so 'A' becomes 65; a lowercase letter gives a
      // code that none of the uppercase cases below match.
      this.SetTestCriteria(nTypeNo, nDrawingNo, (sbyte) charArray[0], nRevisionNo);
    }

    /// <summary>
    /// Maps type number and revision to a criteria code, then rebuilds both limit sets from it. The
    /// cases compare the revision as a character code: 65 is 'A', 66 'B', 67 'C' and 68 'D'.
    /// </summary>
    public void SetTestCriteria(int nTypeNo, int nDrawingNo, sbyte chRevisionLetter, int nRevisionNo)
    {
      // Reset first, so an unlisted type, or a listed type whose switch has no default and no
      // matching revision, ends as 0.
      this.m_nTestCriteria = 0;
      switch (nTypeNo)
      {
        case 7769:
          // Type 7769: revision C gives 1, D gives 2, and every other letter gives 9.
          switch (chRevisionLetter)
          {
            case 67:
              this.m_nTestCriteria = 1;
              break;
            case 68:
              this.m_nTestCriteria = 2;
              break;
            default:
              this.m_nTestCriteria = 9;
              break;
          }
          break;
        case 7828:
          // Subtracting 65 turns A..D into 0..3. A0 gives 3, A with any other digit gives 4, and
          // letters past D leave 0.
          switch (chRevisionLetter - 65)
          {
            case 0:
              if (nRevisionNo == 0)
              {
                this.m_nTestCriteria = 3;
                break;
              }
              this.m_nTestCriteria = 4;
              break;
            case 1:
              this.m_nTestCriteria = 5;
              break;
            case 2:
              this.m_nTestCriteria = 10;
              break;
            case 3:
              this.m_nTestCriteria = 12;
              break;
          }
          break;
        case 7942:
          // Type 7942 is recognised only at revision A; any other letter leaves 0.
          if (chRevisionLetter != 65)
            break;
          this.m_nTestCriteria = 6;
          break;
        case 8021:
          // Type 8021: A gives 1, B gives 2, and anything else gives 9.
          switch (chRevisionLetter - 65)
          {
            case 0:
              this.m_nTestCriteria = 1;
              break;
            case 1:
              this.m_nTestCriteria = 2;
              break;
            case 2:
              this.m_nTestCriteria = 9;
              break;
            default:
              this.m_nTestCriteria = 9;
              break;
          }
          break;
        case 8023:
          switch (chRevisionLetter - 65)
          {
            case 0:
              this.m_nTestCriteria = 4;
              break;
            case 1:
              this.m_nTestCriteria = 5;
              break;
            case 2:
              this.m_nTestCriteria = 10;
              break;
            case 3:
              this.m_nTestCriteria = 12;
              break;
          }
          break;
        case 8024:
          // Type 8024: A gives 7, B or C gives 11, and other letters give -7.
          switch (chRevisionLetter)
          {
            case 65:
              this.m_nTestCriteria = 7;
              break;
            case 66:
            case 67:
              this.m_nTestCriteria = 11;
              break;
            default:
              this.m_nTestCriteria = -7;
              break;
          }
          break;
        case 8090:
          // Type 8090 gives 12 whatever the revision.
          this.m_nTestCriteria = 12;
          break;
        case 8094:
          // Type 8094: A gives 8, and other letters give -8.
          if (chRevisionLetter != 65)
          {
            this.m_nTestCriteria = -8;
            break;
          }
          this.m_nTestCriteria = 8;
          break;
        default:
          // The remaining types are matched by their offset from 8094: 89 is type 8183, 97 is
          // 8191, 118 is 8212 and 127 is 8221.
          switch (nTypeNo - 8094)
          {
            case 89:
              this.m_nTestCriteria = 12;
              break;
            case 97:
              this.m_nTestCriteria = 8;
              break;
            case 118:
              switch ((int) chRevisionLetter)
              {
                case 65:
                  this.m_nTestCriteria = 1;
                  break;
                case 66:
                  this.m_nTestCriteria = 2;
                  break;
                case 67:
                  this.m_nTestCriteria = 9;
                  break;
                default:
                  this.m_nTestCriteria = 9;
                  break;
              }
              break;
            case 127:
              this.m_nTestCriteria = 11;
              // This is the only path that changes the reference capacitance.
              this.m_dfReferenceCap = 3.3E-10;
              break;
          }
          break;
      }
      // Both limit sets are rebuilt on every call; statuses already stored by bSetCalibration or
      // bSetMeasurement are not regraded.
      this.SetSelfCalibrationTestCriteriaLimits();
      this.SetMeasurementTestCriteriaLimits();
    }

    /// <summary>
    /// MarshalAs U1 returns the bool as a single byte to native callers. Values and statuses are
    /// written through the pointers only when calibrated; otherwise the targets are left untouched
    /// and false is returned, so callers must check the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool bGetCalibration(
      double* dfGainFactor,
      EAdmTestStatus* eGainFactor,
      double* dfFreqGainFactor,
      EAdmTestStatus* eFreqGainFactor,
      double* dfGainFactorError,
      EAdmTestStatus* eGainFactorError,
      double* dfTimeFactor,
      EAdmTestStatus* eTimeFactor,
      double* dfPhaseFactor,
      EAdmTestStatus* ePhaseFactor,
      double* dfLossFactorError,
      EAdmTestStatus* eLossFactorError,
      double* dfTemperature,
      EAdmTestStatus* eTemperature)
    {
      if (this.m_bCalibrated)
      {
        *dfGainFactor = this.m_dfGainFactor;
        *eGainFactor = this.m_eGainFactor;
        *dfFreqGainFactor = this.m_dfFreqGainFactor;
        *eFreqGainFactor = this.m_eFreqGainFactor;
        *dfGainFactorError = this.m_dfGainFactorError;
        *eGainFactorError = this.m_eGainFactorError;
        *dfTimeFactor = this.m_dfTimeFactor;
        *eTimeFactor = this.m_eTimeFactor;
        *dfPhaseFactor = this.m_dfPhaseFactor;
        *ePhaseFactor = this.m_ePhaseFactor;
        *dfLossFactorError = this.m_dfLossFactorError;
        *eLossFactorError = this.m_eLossFactorError;
        *dfTemperature = this.m_dfTemperature;
        *eTemperature = this.m_eTemperature;
      }
      return this.m_bCalibrated;
    }

    /// <summary>
    /// Uses the same gate as bGetCalibration, for just the two scaling factors.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool bGetScalingValues(double* dfGainFactor, double* dfFreqGainFactor)
    {
      if (this.m_bCalibrated)
      {
        *dfGainFactor = this.m_dfGainFactor;
        *dfFreqGainFactor = this.m_dfFreqGainFactor;
      }
      return this.m_bCalibrated;
    }

    /// <summary>
    /// Stores the seven calibration values and grades each with its eTest method against the
    /// current limits, then always returns true. If SetTestCriteria has not run, the grades use the
    /// 0.0 field defaults as limits.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool bSetCalibration(
      double dfGainFactor,
      double dfFreqGainFactor,
      double dfGainFactorError,
      double dfTimeFactor,
      double dfPhaseFactor,
      double dfLossFactorError,
      double dfTemperature)
    {
      // The flag is set regardless of the grades, so a failing calibration is still handed out by
      // bGetCalibration.
      this.m_bCalibrated = true;
      this.m_dfGainFactor = dfGainFactor;
      this.m_dfFreqGainFactor = dfFreqGainFactor;
      this.m_dfGainFactorError = dfGainFactorError;
      this.m_dfTimeFactor = dfTimeFactor;
      this.m_dfPhaseFactor = dfPhaseFactor;
      this.m_dfLossFactorError = dfLossFactorError;
      this.m_dfTemperature = dfTemperature;
      this.m_eGainFactor = this.eTestGainFactor(dfGainFactor);
      this.m_eFreqGainFactor = this.eTestFreqGainFactor(dfFreqGainFactor);
      this.m_eGainFactorError = this.eTestGainFactorError(dfGainFactorError);
      this.m_eTimeFactor = this.eTestTimeFactor(dfTimeFactor);
      this.m_ePhaseFactor = this.eTestPhaseFactor(dfPhaseFactor);
      this.m_eLossFactorError = this.eTestLossFactorError(dfLossFactorError);
      this.m_eTemperature = this.eTestTemperature(dfTemperature);
      return true;
    }

    /// <summary>
    /// Copies the stored measurement out only after bSetMeasurement has run; eFreqResponse receives
    /// the combined resonance status.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool bGetMeasurement(
      int* nElement,
      EAdmTestStatus* eLossFactor,
      double* dfLossFactor,
      EAdmTestStatus* eCapacitance,
      double* dfCapacitance,
      EAdmTestStatus* eFreqResponse,
      double* dfResonantFreq,
      double* dfResonantG,
      double* dfResonantQ,
      double* dfNonResonanceG)
    {
      if (this.m_bMeasurementValid)
      {
        *nElement = this.m_nElement;
        *eLossFactor = this.m_eLossFactor;
        *dfLossFactor = this.m_dfLossFactor;
        *eCapacitance = this.m_eCapacitance;
        *dfCapacitance = this.m_dfCapacitance;
        *eFreqResponse = this.m_eResonance;
        *dfResonantFreq = this.m_dfResonantFreq;
        *dfResonantG = this.m_dfResonantG;
        *dfResonantQ = this.m_dfResonantQ;
        *dfNonResonanceG = this.m_dfNonResonanceG;
      }
      return this.m_bMeasurementValid;
    }

    /// <summary>
    /// Stores one element's results and grades loss factor, capacitance and the combined resonance
    /// check, then returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool bSetMeasurement(
      int nElement,
      double dfLossFactor,
      double dfCapacitance,
      double dfResonantFreq,
      double dfResonantG,
      double dfResonantQ,
      double dfNonResonanceG)
    {
      this.m_bMeasurementValid = true;
      this.m_nElement = nElement;
      this.m_dfLossFactor = dfLossFactor;
      this.m_dfCapacitance = dfCapacitance;
      this.m_dfResonantFreq = dfResonantFreq;
      this.m_dfResonantG = dfResonantG;
      this.m_dfResonantQ = dfResonantQ;
      this.m_dfNonResonanceG = dfNonResonanceG;
      // These three tests return eInit while m_nTestCriteria is 0 or negative, so unknown types
      // get no grade here.
      this.m_eLossFactor = this.eTestLossFactor(dfLossFactor);
      this.m_eCapacitance = this.eTestCapacitance(dfCapacitance);
      this.m_eResonance = this.eTestResonance(dfResonantFreq, dfResonantG, dfResonantQ, dfNonResonanceG);
      return this.m_bMeasurementValid;
    }

    /// <summary>
    /// The base version saves nothing and reports false; a subclass may override it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool bSaveMeasurement()
    {
      return false;
    }

    /// <summary>
    /// Reads 0.0 until the measurement limits are built, then 2.5E-11 for every criteria code.
    /// </summary>
    public double dfGetCapSpreadMax()
    {
      return this.m_dfCapSpreadMax;
    }

    public double dfGetCapSpreadHigh()
    {
      return this.m_dfCapSpreadHigh;
    }

    /// <summary>
    /// Outside [Min, Max] fails, inside it but outside [Low, High] warns, and anything else passes.
    /// The bounds are inclusive because each test is a negated strict comparison. Criteria 1
    /// example: 0.022 lies within [0, 0.025] but above High 0.02, so it gives eWarning.
    /// </summary>
    public EAdmTestStatus eTestLossFactor(double dfLossFactor)
    {
      if (this.m_nTestCriteria <= 0)
        return EAdmTestStatus.eInit;
      if (!(dfLossFactor > this.m_dfLossFactorMax) && !(dfLossFactor < this.m_dfLossFactorMin))
        return !(dfLossFactor > this.m_dfLossFactorHigh) && !(dfLossFactor < this.m_dfLossFactorLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// Same banding for capacitance. Criteria 8 example: 4.1E-10 lies inside [3.25E-10, 4.25E-10]
    /// but above High 4E-10, so it gives eWarning.
    /// </summary>
    public EAdmTestStatus eTestCapacitance(double dfCapacitance)
    {
      if (this.m_nTestCriteria <= 0)
        return EAdmTestStatus.eInit;
      if (!(dfCapacitance > this.m_dfCapacitanceMax) && !(dfCapacitance < this.m_dfCapacitanceMin))
        return !(dfCapacitance > this.m_dfCapacitanceHigh) && !(dfCapacitance < this.m_dfCapacitanceLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// A frequency-only resonance grade using the same bands as the four-argument overload, without
    /// the G and Q checks.
    /// </summary>
    public EAdmTestStatus eTestResonance(double dfResonantFreq)
    {
      if (this.m_nTestCriteria <= 0)
        return EAdmTestStatus.eInit;
      if (!(dfResonantFreq > this.m_dfResonantFreqMax) && !(dfResonantFreq < this.m_dfResonantFreqMin))
        return !(dfResonantFreq > this.m_dfResonantFreqHigh) && !(dfResonantFreq < this.m_dfResonantFreqLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// Fails if frequency leaves [Min, Max], resonant G is below its minimum, Q leaves [QMin,
    /// QMax], or non-resonance G exceeds its maximum. Otherwise it warns if frequency leaves [Low,
    /// High] or Q leaves [QLow, QHigh]. Criteria 1 example: freq 47.2, G 1E-05, Q 100 and
    /// non-resonance G 1E-06 clear every fail bound, but 47.2 is above High 47.0, so it gives
    /// eWarning.
    /// </summary>
    public EAdmTestStatus eTestResonance(
      double dfResonantFreq,
      double dfResonantG,
      double dfResonantQ,
      double dfNonResonantG)
    {
      if (this.m_nTestCriteria <= 0)
        return EAdmTestStatus.eInit;
      // Resonant G has only a lower bound and non-resonance G only an upper bound; neither takes
      // part in the warning test.
      if (!(dfResonantFreq > this.m_dfResonantFreqMax) && !(dfResonantFreq < this.m_dfResonantFreqMin) && (!(dfResonantG < this.m_dfResonantGMin) && !(dfResonantQ > this.m_dfResonantQMax)) && (!(dfResonantQ < this.m_dfResonantQMin) && !(dfNonResonantG > this.m_dfNonResonanceMax)))
        return !(dfResonantFreq > this.m_dfResonantFreqHigh) && !(dfResonantFreq < this.m_dfResonantFreqLow) && (!(dfResonantQ > this.m_dfResonantQHigh) && !(dfResonantQ < this.m_dfResonantQLow)) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// Stores the build date, serial, batch and type string as given. The type string is not parsed
    /// here, so it does not change the test criteria.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool bSetBuildData(int nDay, int nMonth, int nYear, int nSerialNo, int nBatchNo, string szType)
    {
      this.m_bBuildDataValid = true;
      this.m_nDay = nDay;
      this.m_nMonth = nMonth;
      this.m_nYear = nYear;
      this.m_nSerialNo = nSerialNo;
      this.m_nBatchNo = nBatchNo;
      this.m_szhTypeNo = szType;
      return true;
    }

    /// <summary>
    /// The self-calibration tests do not check m_nTestCriteria. Every code SetTestCriteria can
    /// produce fills these limits, and before any call they are 0.0.
    /// </summary>
    public EAdmTestStatus eTestGainFactor(double dfGainFactor)
    {
      // With codes 0 to 6, 9, 10 or 12, a value of 2.35E-08 lies inside [2.03E-08, 2.38E-08] but
      // above High 2.33E-08, so it gives eWarning.
      if (!(dfGainFactor > this.m_dfGainFactorMax) && !(dfGainFactor < this.m_dfGainFactorMin))
        return !(dfGainFactor > this.m_dfGainFactorHigh) && !(dfGainFactor < this.m_dfGainFactorLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    public EAdmTestStatus eTestFreqGainFactor(double dfFreqGainFactor)
    {
      if (!(dfFreqGainFactor > this.m_dfFreqGainFactorMax) && !(dfFreqGainFactor < this.m_dfFreqGainFactorMin))
        return !(dfFreqGainFactor > this.m_dfFreqGainFactorHigh) && !(dfFreqGainFactor < this.m_dfFreqGainFactorLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    public EAdmTestStatus eTestTimeFactor(double dfTimeFactor)
    {
      if (!(dfTimeFactor > this.m_dfTimeFactorMax) && !(dfTimeFactor < this.m_dfTimeFactorMin))
        return !(dfTimeFactor > this.m_dfTimeFactorHigh) && !(dfTimeFactor < this.m_dfTimeFactorLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    public EAdmTestStatus eTestPhaseFactor(double dfPhaseFactor)
    {
      if (!(dfPhaseFactor > this.m_dfPhaseFactorMax) && !(dfPhaseFactor < this.m_dfPhaseFactorMin))
        return !(dfPhaseFactor > this.m_dfPhaseFactorHigh) && !(dfPhaseFactor < this.m_dfPhaseFactorLow) ? EAdmTestStatus.ePass : EAdmTestStatus.eWarning;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// Temperature has no warning band: a value inside [0, 50] inclusive passes, and anything else
    /// fails.
    /// </summary>
    public EAdmTestStatus eTestTemperature(double dfTemperature)
    {
      if (!(dfTemperature > this.m_dfTemperatureMax) && !(dfTemperature < this.m_dfTemperatureMin))
        return EAdmTestStatus.ePass;
      return EAdmTestStatus.eFail;
    }

    /// <summary>
    /// Error values have only upper bounds. With codes 7, 8, 11, -7 or -8, 0.0023 is above High
    /// 0.00225 but not above Max 0.0025, so it gives eWarning.
    /// </summary>
    public EAdmTestStatus eTestGainFactorError(double dfGainFactorError)
    {
      if (dfGainFactorError > this.m_dfGainFactorErrorMax)
        return EAdmTestStatus.eFail;
      return dfGainFactorError > this.m_dfGainFactorErrorHigh ? EAdmTestStatus.eWarning : EAdmTestStatus.ePass;
    }

    /// <summary>
    /// Same one-sided test; a negative error always passes, since every High limit is zero or
    /// positive.
    /// </summary>
    public EAdmTestStatus eTestLossFactorError(double dfLossFactorError)
    {
      if (dfLossFactorError > this.m_dfLossFactorErrorMax)
        return EAdmTestStatus.eFail;
      return dfLossFactorError > this.m_dfLossFactorErrorHigh ? EAdmTestStatus.eWarning : EAdmTestStatus.ePass;
    }

    /// <summary>
    /// Unlike the other getters, this writes every value even when no build data was set, giving
    /// the constructor's -1 values and a null type string. The return value tells the caller
    /// whether they are real.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool bGetBuildData(
      int* pnDay,
      int* pnMonth,
      int* pnYear,
      int* pnSerialNo,
      int* pnBatchNo,
      ref string szType)
    {
      *pnDay = this.m_nDay;
      *pnMonth = this.m_nMonth;
      *pnYear = this.m_nYear;
      *pnSerialNo = this.m_nSerialNo;
      *pnBatchNo = this.m_nBatchNo;
      szType = this.m_szhTypeNo;
      return this.m_bBuildDataValid;
    }

    /// <summary>
    /// Resets every self-calibration limit, then fills the gain, frequency gain and error limits
    /// from one of two groups. Time, phase and temperature limits are the same for all codes. Every
    /// code SetTestCriteria can produce, including 0 and the negative ones, belongs to a group, so
    /// the -1 placeholders never survive a call.
    /// </summary>
    protected void SetSelfCalibrationTestCriteriaLimits()
    {
      this.m_dfGainFactorMin = -1.0;
      this.m_dfGainFactorLow = -1.0;
      this.m_dfFreqGainFactorMin = -1.0;
      this.m_dfFreqGainFactorLow = -1.0;
      this.m_dfFreqGainFactorHigh = -1.0;
      this.m_dfFreqGainFactorMax = -1.0;
      this.m_dfTimeFactorMin = 0.000002;
      this.m_dfTimeFactorLow = 0.00000205;
      this.m_dfTimeFactorHigh = 0.00000265;
      this.m_dfTimeFactorMax = 0.00000285;
      this.m_dfPhaseFactorMin = -0.01;
      this.m_dfPhaseFactorLow = -0.005;
      this.m_dfPhaseFactorHigh = 0.02;
      this.m_dfPhaseFactorMax = 0.025;
      this.m_dfGainFactorHigh = -1.0;
      this.m_dfGainFactorMax = -1.0;
      this.m_dfLossFactorErrorHigh = -1.0;
      this.m_dfLossFactorErrorMax = -1.0;
      this.m_dfTemperatureMin = 0.0;
      this.m_dfTemperatureMax = 50.0;
      // Codes -7 and -8 get the second group here even though the measurement tests treat them as
      // ungraded.
      switch (this.m_nTestCriteria)
      {
        case 0:
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 9:
        case 10:
        case 12:
          this.m_dfGainFactorMin = 2.03E-08;
          this.m_dfGainFactorLow = 2.08E-08;
          this.m_dfGainFactorHigh = 2.33E-08;
          this.m_dfGainFactorMax = 2.38E-08;
          this.m_dfFreqGainFactorMin = 4.2E-07;
          this.m_dfFreqGainFactorLow = 4.3E-07;
          this.m_dfFreqGainFactorHigh = 5.66E-07;
          this.m_dfFreqGainFactorMax = 5.76E-07;
          this.m_dfGainFactorErrorHigh = 0.00125;
          this.m_dfGainFactorErrorMax = 0.0015;
          this.m_dfLossFactorErrorHigh = 0.00125;
          this.m_dfLossFactorErrorMax = 0.0015;
          break;
        case -8:
        case -7:
        case 7:
        case 8:
        case 11:
          this.m_dfGainFactorMin = 2.03E-08;
          this.m_dfGainFactorLow = 2.08E-08;
          this.m_dfGainFactorHigh = 2.3E-08;
          this.m_dfGainFactorMax = 2.35E-08;
          this.m_dfFreqGainFactorMin = 6.4E-07;
          this.m_dfFreqGainFactorLow = 6.5E-07;
          this.m_dfFreqGainFactorHigh = 8.56E-07;
          this.m_dfFreqGainFactorMax = 8.66E-07;
          this.m_dfGainFactorErrorHigh = 0.00225;
          this.m_dfGainFactorErrorMax = 0.0025;
          this.m_dfLossFactorErrorHigh = 0.002;
          this.m_dfLossFactorErrorMax = 0.0025;
          break;
      }
    }

    /// <summary>
    /// Rebuilds the measurement limits, one switch per quantity. Each switch starts from a default,
    /// so a code missing from it keeps that default. Codes 0, -7 and -8 appear in none of the
    /// grading switches, but the measurement tests return eInit for them before reading any limit.
    /// </summary>
    protected void SetMeasurementTestCriteriaLimits()
    {
      this.m_dfLossFactorMin = 0.0;
      this.m_dfLossFactorLow = 0.001;
      // High and Max stay -1 only for codes no case lists, and all of those are 0 or negative.
      this.m_dfLossFactorHigh = -1.0;
      this.m_dfLossFactorMax = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 6:
        case 7:
        case 8:
        case 9:
        case 11:
          this.m_dfLossFactorHigh = 0.02;
          this.m_dfLossFactorMax = 0.025;
          break;
        case 3:
          this.m_dfLossFactorHigh = 0.045;
          this.m_dfLossFactorMax = 0.05;
          break;
        case 4:
        case 5:
        case 10:
        case 12:
          this.m_dfLossFactorHigh = 0.026;
          this.m_dfLossFactorMax = 0.031;
          break;
      }
      this.m_dfCapacitanceMin = -1.0;
      this.m_dfCapacitanceLow = -1.0;
      this.m_dfCapacitanceHigh = -1.0;
      this.m_dfCapacitanceMax = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
          this.m_dfCapacitanceMin = 3.6E-10;
          this.m_dfCapacitanceLow = 4E-10;
          this.m_dfCapacitanceHigh = 5.3E-10;
          this.m_dfCapacitanceMax = 5.7E-10;
          break;
        case 3:
          this.m_dfCapacitanceMin = 6.3E-10;
          this.m_dfCapacitanceLow = 6.7E-10;
          this.m_dfCapacitanceHigh = 9.5E-10;
          this.m_dfCapacitanceMax = 1E-09;
          break;
        case 4:
          this.m_dfCapacitanceMin = 6.3E-10;
          this.m_dfCapacitanceLow = 6.7E-10;
          this.m_dfCapacitanceHigh = 9.1E-10;
          this.m_dfCapacitanceMax = 9.6E-10;
          break;
        case 5:
        case 10:
          this.m_dfCapacitanceMin = 6.3E-10;
          this.m_dfCapacitanceLow = 6.7E-10;
          this.m_dfCapacitanceHigh = 8.55E-10;
          this.m_dfCapacitanceMax = 8.9E-10;
          break;
        case 6:
          this.m_dfCapacitanceMin = 5E-10;
          this.m_dfCapacitanceLow = 5.4E-10;
          this.m_dfCapacitanceHigh = 6.6E-10;
          this.m_dfCapacitanceMax = 7E-10;
          break;
        case 7:
        case 11:
          this.m_dfCapacitanceMin = 2.45E-10;
          this.m_dfCapacitanceLow = 2.75E-10;
          this.m_dfCapacitanceHigh = 3.3E-10;
          this.m_dfCapacitanceMax = 3.5E-10;
          break;
        case 8:
          this.m_dfCapacitanceMin = 3.25E-10;
          this.m_dfCapacitanceLow = 3.5E-10;
          this.m_dfCapacitanceHigh = 4E-10;
          this.m_dfCapacitanceMax = 4.25E-10;
          break;
        case 9:
          this.m_dfCapacitanceMin = 3.15E-10;
          this.m_dfCapacitanceLow = 3.3E-10;
          this.m_dfCapacitanceHigh = 4.8E-10;
          this.m_dfCapacitanceMax = 4.95E-10;
          break;
        case 12:
          this.m_dfCapacitanceMin = 5.7E-10;
          this.m_dfCapacitanceLow = 6.1E-10;
          this.m_dfCapacitanceHigh = 8.3E-10;
          this.m_dfCapacitanceMax = 8.5E-10;
          break;
      }
      // The spread limits are the same for every code.
      this.m_dfCapSpreadHigh = 1.5E-11;
      this.m_dfCapSpreadMax = 2.5E-11;
      this.m_nResonanceUpperFreq = -1;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 9:
          this.m_nResonanceUpperFreq = 100000;
          break;
        case 8:
          this.m_nResonanceUpperFreq = 90000;
          break;
        case 10:
        case 12:
          this.m_nResonanceUpperFreq = 45000;
          break;
        case 11:
          this.m_nResonanceUpperFreq = 85000;
          break;
      }
      this.m_dfResonantFreqMin = -1.0;
      this.m_dfResonantFreqLow = -1.0;
      this.m_dfResonantFreqHigh = -1.0;
      this.m_dfResonantFreqMax = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
          this.m_dfResonantFreqMin = 42.5;
          this.m_dfResonantFreqLow = 43.0;
          this.m_dfResonantFreqHigh = 47.0;
          this.m_dfResonantFreqMax = 47.5;
          break;
        case 2:
        case 9:
          this.m_dfResonantFreqMin = 54.0;
          this.m_dfResonantFreqLow = 55.0;
          this.m_dfResonantFreqHigh = 57.0;
          this.m_dfResonantFreqMax = 58.0;
          break;
        case 3:
        case 4:
          // Codes 3 and 4 use a wide 0 to 100 band with Low equal to Min and High equal to Max, so
          // frequency alone can only pass or fail for them.
          this.m_dfResonantFreqMin = 0.0;
          this.m_dfResonantFreqLow = 0.0;
          this.m_dfResonantFreqHigh = 100.0;
          this.m_dfResonantFreqMax = 100.0;
          break;
        case 5:
          this.m_dfResonantFreqMin = 43.5;
          this.m_dfResonantFreqLow = 44.0;
          this.m_dfResonantFreqHigh = 48.0;
          this.m_dfResonantFreqMax = 48.5;
          break;
        case 6:
          this.m_dfResonantFreqMin = 40.5;
          this.m_dfResonantFreqLow = 40.0;
          this.m_dfResonantFreqHigh = 43.5;
          this.m_dfResonantFreqMax = 44.0;
          break;
        case 7:
          this.m_dfResonantFreqMin = 89.0;
          this.m_dfResonantFreqLow = 90.0;
          this.m_dfResonantFreqHigh = 96.0;
          this.m_dfResonantFreqMax = 97.0;
          break;
        case 8:
          this.m_dfResonantFreqMin = 79.0;
          this.m_dfResonantFreqLow = 80.0;
          this.m_dfResonantFreqHigh = 86.0;
          this.m_dfResonantFreqMax = 87.0;
          break;
        case 10:
        case 12:
          this.m_dfResonantFreqMin = 37.0;
          this.m_dfResonantFreqLow = 38.0;
          this.m_dfResonantFreqHigh = 43.5;
          this.m_dfResonantFreqMax = 45.0;
          break;
        case 11:
          this.m_dfResonantFreqMin = 78.0;
          this.m_dfResonantFreqLow = 79.0;
          this.m_dfResonantFreqHigh = 83.0;
          this.m_dfResonantFreqMax = 84.0;
          break;
      }
      this.m_dfResonantGMin = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:
          this.m_dfResonantGMin = 5E-06;
          break;
        case 3:
        case 4:
          this.m_dfResonantGMin = 0.0;
          break;
      }
      // For every code QMin equals QLow and QHigh equals QMax, so Q alone never produces a
      // warning.
      this.m_dfResonantQMin = -1.0;
      this.m_dfResonantQLow = -1.0;
      this.m_dfResonantQHigh = -1.0;
      this.m_dfResonantQMax = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 9:
          this.m_dfResonantQMin = 15.0;
          this.m_dfResonantQLow = 15.0;
          this.m_dfResonantQHigh = 500.0;
          this.m_dfResonantQMax = 500.0;
          break;
        case 3:
        case 4:
        case 8:
          this.m_dfResonantQMin = 0.0;
          this.m_dfResonantQLow = 0.0;
          this.m_dfResonantQHigh = 1000.0;
          this.m_dfResonantQMax = 1000.0;
          break;
        case 5:
        case 6:
        case 10:
        case 12:
          this.m_dfResonantQMin = 20.0;
          this.m_dfResonantQLow = 20.0;
          this.m_dfResonantQHigh = 400.0;
          this.m_dfResonantQMax = 400.0;
          break;
        case 7:
        case 11:
          this.m_dfResonantQMin = 10.0;
          this.m_dfResonantQLow = 10.0;
          this.m_dfResonantQHigh = 500.0;
          this.m_dfResonantQMax = 500.0;
          break;
      }
      this.m_nNonResonanceUpperFreq = -1;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 9:
        case 10:
        case 12:
          this.m_nNonResonanceUpperFreq = 37000;
          break;
        case 7:
        case 8:
        case 11:
          this.m_nNonResonanceUpperFreq = 58000;
          break;
      }
      // Used by eTestResonance as the upper bound on non-resonance G.
      this.m_dfNonResonanceMax = -1.0;
      switch (this.m_nTestCriteria)
      {
        case 1:
        case 2:
        case 6:
        case 9:
          this.m_dfNonResonanceMax = 0.000002;
          break;
        case 3:
        case 4:
          this.m_dfNonResonanceMax = 0.002;
          break;
        case 5:
        case 10:
        case 12:
          this.m_dfNonResonanceMax = 6E-06;
          break;
        case 7:
        case 8:
        case 11:
          this.m_dfNonResonanceMax = 2.2E-06;
          break;
      }
    }

    /// <summary>
    /// When disposing (A_0 true), this runs ReleaseResources and then base disposal in a finally
    /// block, so the Form is disposed even if the release step throws. The finalizer path (A_0
    /// false) goes straight to the base.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      if (!A_0)
      {
        base.Dispose(false);
      }
      else
      {
        try
        {
          this.ReleaseResources();
        }
        finally
        {
          base.Dispose(true);
        }
      }
    }
  }
}
