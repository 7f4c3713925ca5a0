namespace Ixmebex.Helpers {
    using System;
    using System.Threading;

    internal delegate void AcquireMethod();
    internal delegate void ReleaseMethod();
    internal delegate void AcquireIntTimeoutMethod(int timeout);
    internal delegate void AcquireTimeSpanTimeoutMethod(TimeSpan timeout);

    /// <summary>
    /// A named reader/writer lock with a level, handing out ReaderLock and WriterLock scopes.
    /// </summary>
    public class LevelledReaderWriterLockSlim {
        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public LevelledReaderWriterLockSlim(double level, string name) {
            Level = level;
            Name = name;
        }

        public double Level { get; private set; }
        public string Name { get; private set; }

        public IDisposable EnterRead() {
            return new ReaderLock(m_Lock);
        }

        /// <summary>
        /// Waits at most nTimeoutMS for the write lock; the scope's TimedOut tells when it was not had.
        /// </summary>
        public IDisposable EnterWrite(int nTimeoutMS) {
            return new WriterLock(m_Lock, nTimeoutMS);
        }
    }
}
