namespace Ixmebex.Helpers {
    using System.Threading;
    using System.Timers;

    /// <summary>
    /// A System.Timers.Timer whose Elapsed handlers never run twice at once: a tick that comes
    /// while the previous one is still being handled is skipped.
    /// </summary>
    public class NonReEntrantTimer : System.Timers.Timer {
        private ElapsedEventHandler m_Elapsed;
        private int m_nBusy = 0;

        public NonReEntrantTimer() {
            base.Elapsed += OnElapsed;
        }

        public new event ElapsedEventHandler Elapsed {
            add { m_Elapsed += value; }
            remove { m_Elapsed -= value; }
        }

        private void OnElapsed(object sender, ElapsedEventArgs e) {
            if (Interlocked.Exchange(ref m_nBusy, 1) == 1) {
                return;
            }
            try {
                ElapsedEventHandler handler = m_Elapsed;
                if (handler != null) {
                    handler(this, e);
                }
            }
            finally {
                Interlocked.Exchange(ref m_nBusy, 0);
            }
        }
    }
}
