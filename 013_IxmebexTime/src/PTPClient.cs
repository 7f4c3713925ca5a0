/*
 * Wraps a native PTP client library behind a static API that runs the native client on a dedicated
 * background thread and caches its status. The static constructor initialises the library, builds
 * the client thread without starting it, starts a 100 ms timer that polls whether PTP is
 * established and the clock stratum, and registers a callback for offset updates. StartPTP,
 * StopPTP and the PTPThreadPriority setter coordinate through the started flag, the thread's state
 * and a ManualResetEvent that keeps the thread parked while the native client runs. Offsets from
 * the native callback are converted to 100 ns ticks and forwarded to subscribers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Ixmebex.Helpers;

namespace Ixmebex.Time {
    public static class PTPClient {

        #region DLL imports
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern bool Start(string sHostAddress);
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern bool Stop();
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern bool Init();
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern long GetPTPOffset();
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern int GetClockStratum(ref int nClockStratum);
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern bool IsPTPEstablished();
        [DllImport("PTPDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern void RegisterForUpdates(PTPUpdatedDelegate PTPUpdated);

        [DllImport("Kernel32.dll")]
        static private extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        static private extern bool QueryPerformanceFrequency(out long lpFrequency);

        [DllImport("Kernel32.dll")]
        static private extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll")]
        static private extern bool SetThreadPriority(IntPtr hThread, int nPriority);

        [DllImport("kernel32.dll")]
        static private extern int GetThreadPriority(IntPtr hThread);
        #endregion

        #region Delegates
        /// <summary>
        /// Receives a 64-bit PTP offset; subscribers get ticks, or long.MinValue when no offset is
        /// available.
        /// </summary>
        public delegate void PTPUpdatedDelegate(long nOffset);
        #endregion

        #region Data members
        static private event PTPUpdatedDelegate m_PTPUpdateEvent;
        static private NonReEntrantTimer m_UpdateTimer = new NonReEntrantTimer();
        static private int m_PTPThreadPriority = 15; // Highest possible priority
        static private bool m_bPTPStable = false;
        /// <summary>
        /// Int32.MinValue marks a stratum that has not been read yet; the timer replaces it on its
        /// first tick.
        /// </summary>
        static private int m_nCachedClockStratum = Int32.MinValue;
        static private bool m_bCachedPTPIsEstablished = false;
        const double PTP_MAX_STABILITY_VALUE = 0.05; // 50 ms
        static long m_nFrequencyReference = 0;
        static private bool m_bPTPStarted = false;
        static private Thread m_PTPClientThread = null;
        static private string m_sInterfaceAddress = String.Empty;
        /// <summary>
        /// Non-signalled while the client runs, so ThreadProc blocks on it; Set releases the thread
        /// and lets it finish.
        /// </summary>
        static private ManualResetEvent m_PTPRunningEvent = new ManualResetEvent(false);
        /// <summary>
        /// Holding the callback delegate in a static field keeps it reachable for as long as native
        /// code may call it.
        /// </summary>
        static private PTPUpdatedDelegate m_sPTPUpdateDelegate = null;
        #endregion

        static PTPClient() {
            Init();

            // Cache the counter frequency
            long nPerformanceFrequency = 0;
            QueryPerformanceFrequency(out nPerformanceFrequency);
            m_nFrequencyReference = nPerformanceFrequency;

            m_bPTPStarted = false;
            // The thread is only built here; StartPTP starts it.
            m_PTPClientThread = NewClientThread();
            m_UpdateTimer.Elapsed += UpdateTimeData;
            m_UpdateTimer.Interval = 100;
            m_UpdateTimer.AutoReset = true;
            m_UpdateTimer.Start();

            m_sPTPUpdateDelegate = new PTPUpdatedDelegate(PTPUpdatedHandler);
            RegisterForUpdates(m_sPTPUpdateDelegate);
        }

        /// <summary>
        /// Splits the offset into a signed 32-bit seconds half and a nanosecond half. For example,
        /// (2 &lt;&lt; 32) | 500 gives 2 * 10,000,000 + 500 / 100 = 20,000,005 ticks. A
        /// long.MinValue offset is passed on unchanged.
        /// </summary>
        static public void PTPUpdatedHandler(long nOffset) {
            long nPTPTime = long.MinValue;
            if (nOffset > long.MinValue) {
                int nSecondsCounter = (int)(nOffset >> 32);
                int nFractionalSeconds = (int)(nOffset & 0x00000000FFFFFFFF);
                long nTicksSecond = nSecondsCounter * TimeSpan.TicksPerSecond;
                long nTicksHundredNano = nFractionalSeconds / 100;
                nPTPTime = nTicksSecond + nTicksHundredNano;
            }

            // Copying the event to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            PTPUpdatedDelegate handler = m_PTPUpdateEvent;
            if (handler != null) {
                handler(nPTPTime);
            }
        }

        static public void SubscribeForPTPUpdates(PTPUpdatedDelegate del) {
            m_PTPUpdateEvent += del;
        }

        static public void UnsubscribeForPTPUpdates(PTPUpdatedDelegate del) {
            m_PTPUpdateEvent -= del;
        }

        /// <summary>
        /// The static constructor has already started the timer; this calls Start on it again.
        /// </summary>
        static public void Initialise() {
            m_UpdateTimer.Start();
        }

        /// <summary>
        /// Same split as PTPUpdatedHandler, but into fractional seconds; (2 &lt;&lt; 32) |
        /// 500000000 gives 2.5.
        /// </summary>
        static private double PTPTimeOffsetToSeconds(long nPTPTimeOffset) {
            int nSecondsCounter = (int)(nPTPTimeOffset >> 32);
            int nFractionalSeconds = (int)(nPTPTimeOffset & 0x00000000FFFFFFFF);
            return nSecondsCounter + (nFractionalSeconds / 1000000000.0d);
        }

        /// <summary>
        /// Runs on each timer tick, so the cached status and stratum can be up to one interval old.
        /// </summary>
        static private void UpdateTimeData(Object sender, System.Timers.ElapsedEventArgs e) {
            m_bCachedPTPIsEstablished = IsPTPEstablished();
            if (m_bCachedPTPIsEstablished) {
                // Simple capture of the stratum is OK now - the threadproc may lag
                // behind a little on really old processors, but not critical
                GetClockStratum(ref m_nCachedClockStratum);
            }
            else {
                // Set to the worst level possible
                m_nCachedClockStratum = 0;
                // Losing PTP clears stability; setting it back to true is left to callers of
                // IsPTPStable.
                IsPTPStable = false;
            }
        }

        static public bool IsPTPStable {
            get {
                return m_bPTPStable;
            }
            set {
                m_bPTPStable = value;
            }
        }

        /// <summary>
        /// If the thread is not running, the new value is only stored and ThreadProc applies it on
        /// the next start.
        /// </summary>
        static public int PTPThreadPriority {
            get {
                return m_PTPThreadPriority;
            }
            set {
                if (m_PTPThreadPriority != value) {
                    m_PTPThreadPriority = value;
                    // To change the priority of a running client, it is stopped, the parked thread
                    // is released and aborted, and a new thread is started. The sleeps give each
                    // step time to take effect. Any exception is swallowed, and the finally block
                    // restarts the client regardless.
                    if (m_PTPClientThread.IsAlive) {
                        try {
                            StopPTP();
                            m_bPTPStarted = false;
                            Thread.Sleep(100);
                            m_PTPRunningEvent.Set();
                            Thread.Sleep(100);
                            m_PTPClientThread.Abort();
                            Thread.Sleep(300);
                        }
                        catch (Exception) {
                        }
                        finally {
                            m_PTPRunningEvent.Reset();
                            m_bPTPStarted = false;
                            m_PTPClientThread = NewClientThread();
                            m_PTPClientThread.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The address is stored before the thread starts because ThreadProc reads it when it calls
        /// the native Start.
        /// </summary>
        static public void StartPTP(string sInterfaceAddress) {
            m_sInterfaceAddress = sInterfaceAddress;
            if (!m_PTPClientThread.IsAlive && !IsPTPStarted()) {
                // A finished thread cannot be restarted, so a fresh one is built after a stop.
                if ((m_PTPClientThread.ThreadState & ThreadState.Unstarted) == 0) {
                    // StopPTP left the event signalled. Without this reset, the new thread's
                    // WaitOne would return at once and the thread would end.
                    m_PTPRunningEvent.Reset();
                    m_PTPClientThread = NewClientThread();
                }
                m_PTPClientThread.Start();
            }
        }

        // The client's thread, built but not started.
        static private Thread NewClientThread() {
            return new Thread(ThreadProc) { Name = "PTPThread", IsBackground = true };
        }

        /// <summary>
        /// Does nothing unless ThreadProc has set the started flag. Join blocks until the released
        /// thread returns.
        /// </summary>
        static public void StopPTP() {
            if (IsPTPStarted()) {
                Stop();
                m_bPTPStarted = false;
                // Release the parked client thread so a later StartPTP can run a new one.
                m_PTPRunningEvent.Set();
                m_PTPClientThread.Join();
            }
        }

        static public bool IsPTPStarted() {
            return m_bPTPStarted;
        }

        /// <summary>
        /// Sets the requested priority, then stores the priority Windows actually reports, so
        /// PTPThreadPriority can read back a different value. The started flag is set before the
        /// native Start. The thread then blocks, and while it stays alive the IsAlive checks
        /// elsewhere report the client as running. All exceptions, including an abort, end the
        /// thread silently.
        /// </summary>
        static public void ThreadProc() {
            try {
                IntPtr hThread = GetCurrentThread();
                SetThreadPriority(hThread, m_PTPThreadPriority);
                m_PTPThreadPriority = GetThreadPriority(hThread);
                m_bPTPStarted = true;
                Start(m_sInterfaceAddress);
                m_PTPRunningEvent.WaitOne();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Always returns 255. The cached stratum is copied only while the client thread is alive;
        /// otherwise the caller's value is left unchanged.
        /// </summary>
        static public int ClockStratum(ref int nCLockStratum) {
            int nSuccess = 255;
            if (m_PTPClientThread != null) {
                if (m_PTPClientThread.IsAlive) {
                    // Simple capture of the stratum is OK now - the threadproc may lag
                    // behind a little on really old processors, but not critical
                    nCLockStratum = m_nCachedClockStratum;
                }
            }
            return nSuccess;
        }

        /// <summary>
        /// Reports the value from the last timer tick, not a live native query.
        /// </summary>
        static public bool IsThePTPEstablished() {
            return m_bCachedPTPIsEstablished;
        }
    }
}
