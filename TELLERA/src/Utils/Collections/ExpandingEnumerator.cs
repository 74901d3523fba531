/*
 * Flattens a sequence into the items of its elements: each element of the base enumerator becomes
 * an inner enumerator, collections through GetEnumerator and anything else through ToEnumerator,
 * and MoveNext walks the inner one to its end before advancing the base. Empty elements are
 * skipped. When the walk leaves an element behind, its inner enumerator and the element itself are
 * disposed if they support it. Dispose releases the current inner enumerator, its element and the
 * base enumerator.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class ExpandingEnumerator : IEnumerator, IDisposable 
    {
        private IEnumerator _baseEnumerator;
        private IEnumerator _currentEnum;
        private bool _isDisposed = false;

        public ExpandingEnumerator(IEnumerator baseEnum)
        {
            _baseEnumerator = baseEnum;
        }

        public ExpandingEnumerator(IEnumerable baseEnum)
        {            
            _baseEnumerator = baseEnum.GetEnumerator();
        }

        #region IEnumerator Members

        public virtual void Reset()
        {
            // Rewinding is not supported; subclasses can restart over a new source through the
            // protected Reset overloads.
            throw new InvalidOperationException();
        }

        public virtual bool MoveNext()
        {
            if (_currentEnum != null && _currentEnum.MoveNext())
            {
                return true;
            }

            // Loops until an inner enumerator yields an item, so a base sequence of {1,2}, {}, {3}
            // yields 1, 2, 3 and passes over the empty collection.
            do
            {
                if (_currentEnum is IDisposable)
                {
                    ((IDisposable) _currentEnum).Dispose();
                }
                // The base element is disposed only once an inner enumerator has been built from
                // it; on the first call _currentEnum is null and nothing is touched.
                if (_currentEnum != null && _baseEnumerator.Current is IDisposable)
                {
                    ((IDisposable) _baseEnumerator.Current).Dispose();
                }

                if (!_baseEnumerator.MoveNext())
                {
                    _currentEnum = null;
                    return false;
                }

                // Elements that are not collections must be enumerators themselves, because the
                // default ToEnumerator casts them and throws InvalidCastException otherwise.
                ICollection iCollection = _baseEnumerator.Current as ICollection;

                _currentEnum = ToEnumerator((iCollection != null) 
                    ? iCollection.GetEnumerator()
                    : _baseEnumerator.Current);
            } while (!_currentEnum.MoveNext());

            return true;
        }

        public virtual object Current
        {
            get
            {
                // Null before the first MoveNext and after the base sequence has run out.
                if (_currentEnum == null)
                {
                    throw new InvalidOperationException();
                }

                return _currentEnum.Current;
            }
        }

        #endregion

        protected virtual IEnumerator ToEnumerator(object obj)
        {
            return (IEnumerator) obj;
        }
        protected void Reset(IEnumerator baseEnum)
        {
            _baseEnumerator = baseEnum;
            // Clearing the inner enumerator makes the next MoveNext start on the first element of
            // the new base.
            _currentEnum = null;
        }

        protected void Reset(IEnumerable baseEnum)
        {
            Reset(baseEnum.GetEnumerator());
        }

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
                if (_currentEnum is IDisposable)
                {
                    ((IDisposable) _currentEnum).Dispose();
                }
                if (_currentEnum != null && _baseEnumerator.Current is IDisposable)
                {
                    ((IDisposable) _baseEnumerator.Current).Dispose();
                }
                _currentEnum = null;
                if (_baseEnumerator is IDisposable)
                {
                    ((IDisposable) _baseEnumerator).Dispose();
                }
            }

            _isDisposed = true;
        }

        ~ExpandingEnumerator()
        {
            Dispose(false);
        }
    }
}
