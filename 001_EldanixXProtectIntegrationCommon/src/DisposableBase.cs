/*
 * Base for the dispose pattern: subclasses override the two hooks, and Dispose or the finalizer
 * runs them at most once.
 */
using System;

namespace Eldanix.XProtectIntegration.Common
{
    public class DisposableBase : IDisposable
    {
        ~DisposableBase()
        {
            Dispose(false);
        }

        protected bool Disposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeManagedResources()
        {
        }

        protected virtual void DisposeUnmanagedResources()
        {
        }

        void Dispose(bool disposing)
        {
            // Managed cleanup runs only from Dispose, since during finalization other managed
            // objects may already be gone; the Disposed flag turns repeat calls into no-ops.
            if (!Disposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }

                DisposeUnmanagedResources();

                Disposed = true;
            }
        }
    }
}
