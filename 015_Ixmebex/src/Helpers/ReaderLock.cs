/*
 * Holds a read lock on a ReaderWriterLockSlim for a using block, entering it on construction and
 * exiting on Dispose.
 */
namespace Ixmebex.Helpers {
    using System.Threading;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;

    public class ReaderLock : LockBase {

        public ReaderLock(ReaderWriterLockSlim rwLockSlim) :
            base(new AcquireMethod(rwLockSlim.EnterReadLock),
            new ReleaseMethod(rwLockSlim.ExitReadLock)) {

        }
    }
}
