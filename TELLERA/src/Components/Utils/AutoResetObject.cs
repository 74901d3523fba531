/*
 * Runs a setup callback at construction and a paired teardown callback on Dispose, so a using
 * block can bracket a temporary state change.
 */
using System;

namespace TELLERA.Components.Utils
{
    public sealed class AutoResetObject : IDisposable
    {
        private CallBackImplementDispose OnDoObjectDisposition { get; set; }
        private CallBackImplementDispose OnObjectInitialization { get; set; }
        private bool Disposed { get; set; }

        public delegate void CallBackImplementDispose();

        public AutoResetObject(CallBackImplementDispose objectInitializer, CallBackImplementDispose objectDispostionImplementor)
        {
            this.OnDoObjectDisposition = objectDispostionImplementor;
            this.OnObjectInitialization = objectInitializer;

            if (this.OnObjectInitialization != null)
            {
                this.OnObjectInitialization();
            }

            // The initializer has already run when a missing teardown callback is rejected here,
            // and its effect is not undone.
            if (this.OnDoObjectDisposition == null)
            {
                throw new NullReferenceException("AutoResetObject requires a non call back delegate");
            }
        }

        public void Dispose()
        {
            if (this.Disposed)
            {
                throw new ObjectDisposedException(typeof(AutoResetObject).Name);
            }

            this.OnDoObjectDisposition();
            
            // This is set only after the callback returns, so if teardown throws, a later Dispose
            // runs it again instead of throwing ObjectDisposedException.
            this.Disposed = true;
        }
    }
}
