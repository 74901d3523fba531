/*
 * Exposes one existing enumerator as an IEnumerable and takes ownership of it. GetEnumerator hands
 * out that same instance every time, so a second traversal continues from wherever the first
 * stopped. Dispose disposes the enumerator if it is disposable.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class GenericEnumerable : IEnumerable, IDisposable
    {
        private readonly IEnumerator _enumerator;
        private bool _isDisposed = false;

        public GenericEnumerable(IEnumerator enumerator)
        {
            _enumerator = enumerator;
        }

        #region IEnumerable Members

        /// <summary>
        /// A foreach over this object disposes the returned enumerator at its end if it implements
        /// IDisposable, which ends the shared instance for later callers.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _enumerator;
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                // Free other state (managed objects).
                if (_enumerator is IDisposable)
                {
                    ((IDisposable) _enumerator).Dispose();
                }
            }

            _isDisposed = true;
        }

        ~GenericEnumerable()
        {
            Dispose(false);
        }
    }
}
