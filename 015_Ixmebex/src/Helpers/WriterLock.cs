#region Imports

using System;
using System.Threading;

#endregion

namespace Ixmebex.Helpers {
    /// <summary>
    /// Implements an IDisposable class to perform write locking of a ReaderWriterLockSlim class.
    /// </summary>
    public class WriterLock : LockBase {
        /// <summary>
        /// Blocks until all readers and writers leave; disposal must happen on the acquiring
        /// thread.
        /// </summary>
        public WriterLock(ReaderWriterLockSlim rwLockSlim)
            : base(new AcquireMethod(rwLockSlim.EnterWriteLock), new ReleaseMethod(rwLockSlim.ExitWriteLock)) {
        }

        /// <summary>
        /// Waits at most nTimeoutMS for the write lock; TimedOut is set when it was not had.
        /// </summary>
        public WriterLock(ReaderWriterLockSlim rwLockSlim, int nTimeoutMS)
            : base(new AcquireIntTimeoutMethod(ms => { if (!rwLockSlim.TryEnterWriteLock(ms)) throw new ApplicationException("Write lock timed out"); }),
            new ReleaseMethod(rwLockSlim.ExitWriteLock), nTimeoutMS) {
        }
    }
}
