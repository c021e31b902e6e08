using System;

namespace Microsoft.WinForms.Utilities.Shared
{
    /// <summary>
    /// Base for objects that run one Dispose(bool) hook and then record IsDisposed, both from
    /// Dispose() and from the finalizer.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        /// <summary>
        ///  Should be overridden to return name of the derived class.
        /// </summary>
        protected virtual string ObjectName => GetType().FullName ?? string.Empty;

        /// <summary>
        ///  Predicate for checking if object is #NOT# disposed yet.
        /// It does not require locking. If IsNotDisposed return true, then IsDisposed will be false.
        /// This is an atomic property.
        /// </summary>
        public bool IsNotDisposed => !IsDisposed;

        public bool IsDisposing => false;

        public bool IsDisposed { get; private set; }

        protected void AssertNotDisposed() { /* nothing */ }
        protected virtual void Dispose(bool disposing) { /* nothing */ }

        /// <summary>
        ///  Finalize the object.
        /// </summary>
        ~DisposableObject()
        {
            // Runs with disposing false, so overrides must not reach other managed objects here.
            Dispose(disposing: false);
            IsDisposed = true;
        }

        /// <summary>
        /// Each call re-runs the hook; overrides decide how to handle repeated disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            // Set after the hook, so IsDisposed stays false while Dispose(bool) is running.
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
