#region Imports

using System;
using System.Threading;

#endregion

namespace Ixmebex.Helpers {
    /// <summary>
    /// Implements an IDisposable class to perform upgradable reader locking of a ReaderWriterLockSlim class.
    /// </summary>
    public class UpgradableReaderLock : LockBase {
        /// <summary>
        /// Only one thread at a time holds upgradeable mode; plain readers may still enter
        /// alongside.
        /// </summary>
        public UpgradableReaderLock(ReaderWriterLockSlim rwLockSlim)
            : base(new AcquireMethod(rwLockSlim.EnterUpgradeableReadLock), new ReleaseMethod(rwLockSlim.ExitUpgradeableReadLock)) {
        }
    }
}
