/*
 * Base for disposable lock scopes: a constructor runs the given acquire delegate, with no timeout,
 * an int or a TimeSpan, and Dispose calls the matching release delegate. If acquiring throws
 * ApplicationException, the scope is marked timed out and Dispose skips the release.
 */
namespace Ixmebex.Helpers {
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Runtime.CompilerServices;

    public abstract class LockBase : IDisposable {

        private readonly ReleaseMethod release;
        private readonly bool timedOut;

        internal LockBase(AcquireMethod acquire, ReleaseMethod release) {
            this.release = release;

            try {
                acquire();
            } catch (ApplicationException) {
                // Only ApplicationException counts as a timeout; any other exception leaves the
                // constructor.
                this.timedOut = true;
            }
        }

        internal LockBase(AcquireIntTimeoutMethod acquire, ReleaseMethod release, int timeout) {
            this.release = release;

            try {
                acquire(timeout);
            } catch (ApplicationException) {
                this.timedOut = true;
            }
        }

        internal LockBase(AcquireTimeSpanTimeoutMethod acquire, ReleaseMethod release, TimeSpan timeout) {
            this.release = release;

            try {
                acquire(timeout);
            } catch (ApplicationException) {
                this.timedOut = true;
            }
        }

        public bool TimedOut {
            get {
                return this.timedOut;
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Release runs only from Dispose and only if acquiring did not time out; no finalizer
            // is declared here.
            if (disposing && !this.timedOut) {
                this.release();
            }
        }
    }
}
