/*
 * Walks an RBTree's keys in in-order sequence (left, node, right) without recursion, using parent
 * links to step from one node to its successor. Construction and Reset park the cursor on the
 * leftmost node. The first MoveNext only reports whether the tree has any node, and later calls
 * advance to the successor until the cursor becomes null. Once Invalidate has been called,
 * Current, MoveNext and Reset all throw.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class RBTreeEnumerator : IEnumerator
    {
        /// <summary>
        /// Throws in three states: invalidated, before the first MoveNext, or after the walk has
        /// run off the end.
        /// </summary>
        public object Current
        {
            get
            {
                if (!_isValid)
                {
                    throw new InvalidOperationException("The RBTree was modified after the enumerator was created");
                }

                if (!_started)
                {
                    throw new InvalidOperationException("Before first element");
                }

                if (_current == null)
                {
                    throw new InvalidOperationException("After last element");
                }

                return _current.Key;
            }
        }
 
        public bool MoveNext()
        {
            if (!_isValid)
            {
                throw new InvalidOperationException("The RBTree was modified after the enumerator was created");
            }
 
            if (!_started)
            {        
                _started = true;
                return (_current != null);
            }
 
            if (_current == null)
            {
                return false;
            }                       
 
            // With no right subtree, climb while coming up from a right child; the first ancestor
            // reached from a left child is the successor. With root 5, left 3 and right 8: from 3
            // the climb stops at 5, and from 8 it passes 5 and reaches null, ending the walk.
            if (_current.Right == null)            
            {
                RBTreeNode x;
                do
                {
                    x = _current;
                    _current = _current.Father;
                    if (_current == null) break;
                } while (_current.Right == x);
            }
            else
            {		       
                // With a right subtree, the successor is that subtree's leftmost node.
                _current = _current.Right;
                while (_current.Left != null)
		{
		    _current = _current.Left;
		}
            }
 
            return (_current != null);
        }
 
        public void Reset()
        {
            if (!_isValid)
            {
                throw new InvalidOperationException("The RBTree was modified after the enumerator was created");
            }
 
            _started = false;
            _current = _tree._root;
 
            // find left-most in tree            
            if (_current != null)
            {
                while (_current.Left != null)
                {
                    _current = _current.Left;
                }
            }
        }
 
        internal void Invalidate()
        {
            _isValid = false;
        }
 
        internal RBTreeEnumerator(RBTree t) 
        {
            _tree = t;
            _started = false;
            _isValid = true;        
 
            // init to leftmost in tree
            _current = _tree._root;
            if (_current != null)
            {
                while (_current.Left != null)
                {
                    _current = _current.Left;
                }
            }
        }

        private RBTreeNode _current;
        private readonly RBTree _tree;
        private bool _started;
        private bool _isValid;
    }
}
