/*
 * Grades four acoustic link diagnostics on the AcousticLinkStatus scale and declares the interface
 * that carries the raw values with their grades. The static graders share one pattern. Each starts
 * at Unknown and keeps it for the missing-value marker: int.MaxValue, or NaN for the double.
 * Otherwise it picks Good, Ok or Difficult by fixed thresholds. The status properties of
 * IDiagnostics are read-only, while the raw values are settable.
 */
using System.ComponentModel;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Acoustic link status enum.
    /// </summary>
    public enum AcousticLinkStatus
    {
        /// <summary>
        /// Unknown status.
        /// </summary>
        [Description("Unknown")]
        Unknown = 0,

        /// <summary>
        /// Good status.
        /// </summary>
        [Description("Good")]
        Good = 1,

        /// <summary>
        /// Ok status.
        /// </summary>
        [Description("OK")]
        Ok = 2,

        /// Difficult status.
        [Description("Difficult")]
        Difficult = 3
    }


    /// <summary>
    /// Diagnostic utilities.
    /// </summary>
    public static class DiagnosticUtils
    {
        /// <summary>
        /// Higher correlation is better: above 60 is Good, 45 to 60 is Ok and below 45 is
        /// Difficult. For example, 60 gives Ok and 61 gives Good. Once int.MaxValue is excluded,
        /// the last test always holds when reached, so no other value stays Unknown.
        /// </summary>
        public static AcousticLinkStatus GetCrossCorrelationStatusfromValue(int val)
        {
            AcousticLinkStatus status = AcousticLinkStatus.Unknown;
            if (val != int.MaxValue)
            {
                if (val > 60)
                    status = AcousticLinkStatus.Good;
                else if (val >= 45)
                    status = AcousticLinkStatus.Ok;
                else if (val < 45)
                    status = AcousticLinkStatus.Difficult;
            }
            return status;
        }

        /// <summary>
        /// Amplitude must fall inside a window. Below -36 or above -3 is Difficult, -26 to -3 is
        /// Good and -36 to -27 is Ok. For example, -30 gives Ok, -10 gives Good and 0 gives
        /// Difficult.
        /// </summary>
        public static AcousticLinkStatus GetAmplitudeStatusfromValue(int val)
        {
            AcousticLinkStatus status = AcousticLinkStatus.Unknown;
            if (val != int.MaxValue)
            {
                // The out-of-window test has to come first; otherwise a value above -3, such as 0,
                // would pass the >= -26 test and grade Good.
                if (val < -36 || val > -3)
                    status = AcousticLinkStatus.Difficult;
                else if (val >= -26)
                    status = AcousticLinkStatus.Good;
                else
                    status = AcousticLinkStatus.Ok;
            }
            return status;
        }

        /// <summary>
        /// NaN, rather than int.MaxValue, marks a missing value here. 20 and above is Good, 12 up
        /// to just under 20 is Ok, and anything lower is Difficult. For example, 15.5 gives Ok.
        /// </summary>
        public static AcousticLinkStatus GetSignalToNoiseStatusfromValue(double val)
        {
            AcousticLinkStatus status = AcousticLinkStatus.Unknown;
            if (!double.IsNaN(val))
            {
                if (val >= 20.0)
                    status = AcousticLinkStatus.Good;
                else if (val >= 12.0)
                    status = AcousticLinkStatus.Ok;
                else
                    status = AcousticLinkStatus.Difficult;
            }

            return status;
        }

        /// <summary>
        /// Lower is better here, the reverse of correlation: 20 or less is Good, 21 to 40 is Ok and
        /// above 40 is Difficult. For example, 30 gives Ok and 41 gives Difficult.
        /// </summary>
        public static AcousticLinkStatus GetInterferenceLevelStatusfromValue(int val)
        {
            AcousticLinkStatus status = AcousticLinkStatus.Unknown;
            if (val != int.MaxValue)
            {
                if (val <= 20)
                    status = AcousticLinkStatus.Good;
                else if (val <= 40)
                    status = AcousticLinkStatus.Ok;
                else
                    status = AcousticLinkStatus.Difficult;
            }

            return status;
        }

    }


    /// <summary>
    /// Acoustic diagnostics interface.
    /// </summary>
    public interface IDiagnostics
    {
        /// <summary>
        /// Correlation 
        /// </summary>
        int CrossCorrelationValue { get; set; }

        /// <summary>
        /// Signal to Noise Ratio
        /// </summary>
        double SignalToNoiseValue { get; set; }

        /// <summary>
        /// Bandwith limited amplitude
        /// </summary>
        int AmplitudeValue { get; set; }

        /// <summary>
        /// Out of band interference level
        /// </summary>
        int InterferenceLevelValue { get; set; }

        /// <summary>
        /// Cross correlation status.
        /// </summary>
        AcousticLinkStatus CrossCorrelationStatus { get; }

        /// <summary>
        /// Read-only like CrossCorrelationStatus; GetSignalToNoiseStatusfromValue grades a double
        /// on this same scale.
        /// </summary>
        AcousticLinkStatus SignalToNoiseStatus { get; }

        /// <summary>
        /// GetAmplitudeStatusfromValue grades an int on this scale, with int.MaxValue giving
        /// Unknown.
        /// </summary>
        AcousticLinkStatus AmplitudeStatus { get; }

        /// <summary>
        /// GetInterferenceLevelStatusfromValue grades an int on this scale; lower values grade
        /// better.
        /// </summary>
        AcousticLinkStatus InterferenceLevelStatus { get; }
    }
}
