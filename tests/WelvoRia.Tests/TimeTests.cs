/*
 * Exercises one static TimeProvider that every test in the class shares: clock readings near
 * UtcNow, conversions among PC instrument, instrument, common and PTP time, per-originator offsets
 * reported by registered callbacks, and starting and stopping PTP against 127.0.0.1. Because s_tp
 * is shared, a test that registers originators or starts PTP deregisters and stops them before it
 * ends. xUnit runs the tests of one class one at a time, so their uses of s_tp do not overlap.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Xunit;

namespace WelvoRia.Tests
{
    public class TimeTests
    {
        /// <summary>
        /// It is static, so PTP state and registered originators carry over between tests unless a
        /// test removes them.
        /// </summary>
        static readonly TimeProvider s_tp = new TimeProvider();
        static void Near(DateTime expected, long ticks) { Assert.True(Math.Abs(expected.Ticks - ticks) < TimeSpan.TicksPerSecond, new DateTime(ticks) + " vs " + expected); }

        [Fact]
        public void WorkstationAndCommonTimeFollowTheClock()
        {
            Near(DateTime.UtcNow, s_tp.GetQPCTime().Ticks);
            PTPDateTime ptp = s_tp.GetPTPTime();
            Assert.True(ptp.IsValid);
            Near(DateTime.UtcNow, ptp.Ticks);
            Near(DateTime.UtcNow, s_tp.GetApproximateCommonTime().Ticks);

            PCInstrumentTime pc = PCInstrumentTime.Now;
            CommonTime ct = s_tp.ConvertToCommonTime(pc);
            Assert.True(ct.IsValid);
            // Converting PC to common time and back is exact.
            Assert.Equal(pc, s_tp.ConvertToPCInstrumentTime(ct));
            InstrumentTime common = s_tp.ConvertToInstrumentTime(pc, 0);
            // With originator 0, the instrument time carries the common-time ticks unchanged.
            Assert.Equal(new InstrumentTime(ct.Ticks, 0), common);
            Assert.Equal(pc, s_tp.ConvertToPCInstrumentTime(common));
        }

        [Fact]
        public void PTPUpdatesAcceptSteadyOriginatorOffsetsOnly()
        {
            long fiveSeconds = TimeSpan.FromSeconds(5).Ticks, jump = 0;
            // 42 runs 5 s behind common time; 43 jumps by a second on every request.
            s_tp.RegisterTimeOriginator(42, () => { CommonTime c = s_tp.GetApproximateCommonTime(); s_tp.NewTimeOffsetHandler(42, new InstrumentTime(c.Ticks - fiveSeconds, 42), c); });
            s_tp.RegisterTimeOriginator(43, () => { CommonTime c = s_tp.GetApproximateCommonTime(); jump += TimeSpan.TicksPerSecond; s_tp.NewTimeOffsetHandler(43, new InstrumentTime(c.Ticks - jump, 43), c); });
            // Registering an id a second time throws.
            Assert.Throws<ArgumentException>(() => s_tp.RegisterTimeOriginator(42, () => { }));
            s_tp.StartPTP("127.0.0.1");

            InstrumentTime t42 = new InstrumentTime(DateTime.UtcNow.Ticks, 42);
            Stopwatch sw = Stopwatch.StartNew();
            while (s_tp.ConvertToCommonTime(t42) == CommonTime.MinValue && sw.ElapsedMilliseconds < 10000) Thread.Sleep(100);
            Thread.Sleep(1200);

            // The steady offset of 42 is accepted: common time is the instrument time plus
            // 50,000,000 ticks.
            Assert.Equal(t42.Ticks + fiveSeconds, s_tp.ConvertToCommonTime(t42).Ticks);
            // The offset of 43 never repeats, so no mapping exists and the MinValue sentinel comes
            // back.
            Assert.Equal(CommonTime.MinValue, s_tp.ConvertToCommonTime(new InstrumentTime(t42.Ticks, 43)));
            PCInstrumentTime pc = s_tp.ConvertToPCInstrumentTime(t42);
            Assert.Equal(s_tp.ConvertToPCInstrumentTime(s_tp.ConvertToCommonTime(t42)), pc);
            // Converting back with originator 42 gives exactly the original instrument time.
            Assert.Equal(t42, s_tp.ConvertToInstrumentTime(pc, 42));
            // The stand-in client never establishes PTP: started but not established is not stable.
            Assert.False(s_tp.IsPTPEstablished());
            Assert.False(s_tp.IsTimeStable());
            Assert.Equal(ETimeSource.eTimeSourceLocal, s_tp.GetStratum());

            // Stopping PTP and removing both originators leaves s_tp as the other tests expect it.
            s_tp.StopPTP();
            s_tp.DeregisterTimeOriginator(42);
            s_tp.DeregisterTimeOriginator(43);
        }

        [Fact]
        public void PTPStartsAgainAfterStop()
        {
            // PTP switched off and on again from the NSH menu: each start runs the client (started but
            // not established is not stable), each stop ends it.
            for (int i = 0; i < 2; i++)
            {
                // Each pass checks that starting makes the time unstable within 5 s and that
                // stopping makes it stable again at once.
                s_tp.StartPTP("127.0.0.1");
                Stopwatch sw = Stopwatch.StartNew();
                while (s_tp.IsTimeStable() && sw.ElapsedMilliseconds < 5000) Thread.Sleep(50);
                Assert.False(s_tp.IsTimeStable());
                s_tp.StopPTP();
                Assert.True(s_tp.IsTimeStable());
            }
        }

        [Fact]
        public void UnknownOriginatorsAndSentinelsGiveNoTime()
        {
            // An unregistered originator, 999, gives the MinValue sentinel in each direction.
            Assert.Equal(CommonTime.MinValue, s_tp.ConvertToCommonTime(new InstrumentTime(DateTime.UtcNow.Ticks, 999)));
            Assert.Equal(InstrumentTime.MinValue, s_tp.ConvertToInstrumentTime(s_tp.GetApproximateCommonTime(), 999));
            Assert.Equal(PCInstrumentTime.MinValue, s_tp.ConvertToPCInstrumentTime(new InstrumentTime(1000, 999)));
            CommonTime none = s_tp.ConvertToCommonTime(InstrumentTime.MinValue);
            Assert.Equal(CommonTime.MinValue, none);
            Assert.False(none.IsValid);
            // MaxValue maps to MaxValue and MinValue to MinValue, so the sentinels pass through
            // the conversions unchanged.
            Assert.Equal(CommonTime.MaxValue, s_tp.ConvertToCommonTime(PCInstrumentTime.MaxValue));
            Assert.Equal(InstrumentTime.MinValue, s_tp.ConvertToInstrumentTime(CommonTime.MinValue, 1));
            Assert.Equal(PCInstrumentTime.MaxValue, s_tp.ConvertToPCInstrumentTime(CommonTime.MaxValue));
        }
    }
}
