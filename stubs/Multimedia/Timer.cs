// Stand-in for the Multimedia.Timer winmm (timeSetEvent) wrapper: the same members its callers use,
// ticking on System.Threading.Timer. Resolution is kept but the period comes from the thread-pool timer.
using System;

namespace Multimedia
{
    public enum TimerMode
    {
        OneShot,
        Periodic
    }

    public class Timer : IDisposable
    {
        private System.Threading.Timer m_Timer;
        private volatile bool m_bRunning;

        public TimerMode Mode { get; set; } = TimerMode.Periodic;

        /// <summary>Period between ticks in milliseconds.</summary>
        public int Period { get; set; } = 1;

        /// <summary>Requested resolution in milliseconds (kept; the thread-pool timer has its own).</summary>
        public int Resolution { get; set; } = 1;

        public bool IsRunning { get { return m_bRunning; } }

        public event EventHandler Tick;

        public void Start()
        {
            if (m_bRunning) return;
            m_bRunning = true;
            m_Timer = new System.Threading.Timer(OnTimer, null, Period,
                Mode == TimerMode.Periodic ? Period : System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            m_bRunning = false;
            if (m_Timer != null) m_Timer.Dispose();
            m_Timer = null;
        }

        private void OnTimer(object state)
        {
            if (Mode == TimerMode.OneShot) m_bRunning = false;
            EventHandler h = Tick;
            if (h != null) h(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
