/*
 * Tests check the rate-limited delivery of DecimatedDelegate and the write-lock timeout of
 * LevelledReaderWriterLockSlim. The class implements IForceSynchronizeInvoke and passes itself as
 * the sender to Fire, and Handler counts deliveries in m_Count. xUnit builds a new instance for
 * each test, so the count starts at zero every time.
 */
using System;
using System.Threading;
using Ixmebex.Generic.DataTypes.Primitives;
using Ixmebex.Helpers;
using Xunit;

namespace WelvoRia.Tests
{
    public class DecimatedDelegateTests : IForceSynchronizeInvoke
    {
        int m_Count;
        void Handler(object sender, EventArgs e) { m_Count++; }

        [Fact]
        public void FiresAtMostOncePerInterval()
        {
            var dd = new DecimatedDelegate("test");
            dd.SubscribeTo(Handler, 200);
            // The first wait passes one full 200 ms interval; of the ten rapid fires that follow,
            // only one is delivered.
            Thread.Sleep(250);
            for (int i = 0; i < 10; i++) dd.Fire(this, EventArgs.Empty);
            Assert.Equal(1, m_Count);
            Thread.Sleep(250);
            dd.Fire(this, EventArgs.Empty);
            Assert.Equal(2, m_Count);
        }

        [Fact]
        public void ZeroIntervalFiresEveryCallAndUnsubscribeStops()
        {
            var dd = new DecimatedDelegate("test");
            // With a 1 ms interval, two back-to-back fires are both delivered.
            dd.SubscribeTo(Handler, 1);
            dd.Fire(this, EventArgs.Empty);
            dd.Fire(this, EventArgs.Empty);
            Assert.Equal(2, m_Count);
            // Once unsubscribed, the handler gets no more calls and the subscriber count drops to
            // zero.
            dd.UnSubscribeTo(Handler);
            dd.Fire(this, EventArgs.Empty);
            Assert.Equal(2, m_Count);
            Assert.Equal(0, dd.SubscriberCount);
        }

        [Fact]
        public void WriteLockTimesOutWhileAnotherThreadReads()
        {
            var rw = new LevelledReaderWriterLockSlim(1.0, "test");
            var held = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            // The reader holds its read lock until done is set.
            var reader = new Thread(() => { using (rw.EnterRead()) { held.Set(); done.WaitOne(); } });
            reader.Start();
            // Waiting here makes sure the write attempt overlaps the held read lock.
            held.WaitOne();
            // The cast exposes TimedOut; disposing the returned lock releases whatever it
            // acquired.
            using (var w = (LockBase)rw.EnterWrite(50))
                Assert.True(w.TimedOut);
            // The reader is released and joined first, so the second write attempt finds no reader
            // and succeeds.
            done.Set();
            reader.Join();
            using (var w = (LockBase)rw.EnterWrite(50))
                Assert.False(w.TimedOut);
        }
    }
}
