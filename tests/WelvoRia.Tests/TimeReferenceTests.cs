/*
 * Checks that MachineTimeReference survives a round trip through XML and converts between QPC and
 * PTP time by its offsets, and checks the thresholds of the acoustic link ratings in
 * DiagnosticUtils. Near accepts any tick count within one second, so readings of the live clock
 * can be compared. Root wraps XML fragments in a Root element, which gives LoadXML a parent
 * element to search.
 */
using System;
using System.Xml;
using Ixmebex.Helpers;
using Ixmebex.Observations;
using Ixmebex.Time;
using Xunit;

namespace WelvoRia.Tests
{
    public class TimeReferenceTests
    {
        /// <summary>
        /// The tolerance is TicksPerSecond, which is 10,000,000 ticks, and the message shows both
        /// times.
        /// </summary>
        static void Near(DateTime expected, long ticks) { Assert.True(Math.Abs(expected.Ticks - ticks) < TimeSpan.TicksPerSecond, new DateTime(ticks) + " vs " + expected); }

        static XmlElement Root(string inner)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Root>" + inner + "</Root>");
            return doc.DocumentElement;
        }

        [Fact]
        public void MachineReferenceSavesLoadsAndConverts()
        {
            MachineTimeReference r = new MachineTimeReference { TimeSource = ETimeSource.Internal, PTPOffsetSeconds = 1.5 };
            // Before InitializeReferenceFieldsFromMachine, the reference gives the MinValue
            // sentinel.
            Assert.Equal(QPCDateTime.MinValue, r.GetDateTime());
            r.InitializeReferenceFieldsFromMachine();
            Assert.True(r.IsValid);
            Near(DateTime.UtcNow, r.GetQPCTime().Ticks);
            r.PCtoPCTimeOffsetSeconds = 0.25;
            // The 0.25 s PC offset shifts GetDateTime forward by 2,500,000 ticks.
            Near(DateTime.UtcNow.AddSeconds(0.25), r.GetDateTime().Ticks);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Root");
            doc.AppendChild(root);
            r.SaveXML(doc, root, "Ref");
            MachineTimeReference loaded = new MachineTimeReference();
            // The saved XML is parsed again, so the load reads text and not the original nodes.
            Assert.True(loaded.LoadXML(Root(root.InnerXml), "Ref"));
            Assert.True(loaded == r);
            Assert.Equal(r.ToString(), loaded.ToString());
            Assert.Equal(0.25, loaded.PCtoPCTimeOffsetSeconds);

            QPCDateTime q = new QPCDateTime(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            PTPDateTime p = loaded.ApproximateQPCToPTPTime(q);
            // A PTPOffsetSeconds of 1.5 adds 1.5 × 10,000,000 = 15,000,000 ticks, and the reverse
            // conversion removes them exactly.
            Assert.Equal(q.Ticks + 15000000, p.Ticks);
            Assert.Equal(q, loaded.ApproximatePTPToQPCTime(p));
            // 1.75 s is the 1.5 s PTP offset plus the 0.25 s PC offset.
            Near(DateTime.UtcNow.AddSeconds(1.75), loaded.GetApproximatePTPTime().Ticks);
        }

        [Fact]
        public void LoadNeedsOneElementAndDefaultsMissingAttributes()
        {
            MachineTimeReference r = new MachineTimeReference();
            r.InitializeReferenceFieldsFromMachine();
            MachineTimeReference copy = new MachineTimeReference(r);
            // Two Ref elements, one of them nested, make the load fail, and the copy keeps its
            // previous values.
            Assert.False(copy.LoadXML(Root("<Ref/><A><Ref/></A>"), "Ref"));
            Assert.True(copy == r);

            // Only the counter fields and the flag are given: the missing PC offset loads as NaN and
            // must not corrupt the time.
            string partial = string.Format("<Ref FRef='{0}' CRef='{1}' UTC='{2:o}' Valid='true'/>", r.FrequencyReference, r.CounterReference, r.UTCReference);
            Assert.True(copy.LoadXML(Root(partial), "Ref"));
            Assert.True(double.IsNaN(copy.PCtoPCTimeOffsetSeconds));
            // A missing TimeSource attribute loads as Undefined.
            Assert.Equal(ETimeSource.Undefined, copy.TimeSource);
            Near(DateTime.UtcNow, copy.GetDateTime().Ticks);
        }

        [Fact]
        public void DiagnosticRatingsFollowTheirThresholds()
        {
            AcousticLinkStatus U = AcousticLinkStatus.Unknown, G = AcousticLinkStatus.Good, O = AcousticLinkStatus.Ok, D = AcousticLinkStatus.Difficult;
            // Traced: int.MaxValue gives Unknown, 61 gives Good, 60 and 45 give Ok, and 44 gives
            // Difficult.
            Assert.Equal(new[] { U, G, O, O, D }, Array.ConvertAll(new[] { int.MaxValue, 61, 60, 45, 44 }, DiagnosticUtils.GetCrossCorrelationStatusfromValue));
            // Traced: -2 gives Difficult, -3 to -26 give Good, -27 to -36 give Ok, and -37 gives
            // Difficult again.
            Assert.Equal(new[] { U, D, G, G, O, O, D }, Array.ConvertAll(new[] { int.MaxValue, -2, -3, -26, -27, -36, -37 }, DiagnosticUtils.GetAmplitudeStatusfromValue));
            // NaN gives Unknown; 20 gives Good, 12 gives Ok, and 11.9 gives Difficult.
            Assert.Equal(new[] { U, G, O, D }, Array.ConvertAll(new[] { double.NaN, 20.0, 12.0, 11.9 }, DiagnosticUtils.GetSignalToNoiseStatusfromValue));
            // Lower is better: 20 gives Good, 40 gives Ok, and 41 gives Difficult.
            Assert.Equal(new[] { U, G, O, D }, Array.ConvertAll(new[] { int.MaxValue, 20, 40, 41 }, DiagnosticUtils.GetInterferenceLevelStatusfromValue));
        }
    }
}
