using System;
using System.Collections;
using System.Collections.Generic;

namespace TELLERA.Utils.Collections
{
    /// <summary>
    /// A red-black tree of keys ordered by a comparer (or by IComparable when none is given); equal
    /// keys are kept side by side. Every change invalidates the enumerators handed out before it.
    /// </summary>
    public class RBTree : IEnumerable
    {
        internal RBTreeNode _root;
        private readonly IComparer _comparer;
        private int _count;
        private readonly List<RBTreeEnumerator> _enumerators = new List<RBTreeEnumerator>();

        public RBTree(IComparer comparer)
        {
            _comparer = comparer ?? Comparer.Default;
        }

        public int Count
        {
            get { return _count; }
        }

        public IEnumerator GetEnumerator()
        {
            var enumerator = new RBTreeEnumerator(this);
            _enumerators.Add(enumerator);
            return enumerator;
        }

        public void Clear()
        {
            _root = null;
            _count = 0;
            Changed();
        }

        public bool Contains(object key)
        {
            return Find(key) != null;
        }

        public void Add(object key)
        {
            RBTreeNode father = null;
            RBTreeNode node = _root;
            int cmp = 0;
            while (node != null)
            {
                father = node;
                cmp = _comparer.Compare(key, node.Key);
                node = cmp < 0 ? node.Left : node.Right;
            }
            node = new RBTreeNode(key, father) { Color = false };
            if (father == null)
            {
                _root = node;
            }
            else if (cmp < 0)
            {
                father.Left = node;
            }
            else
            {
                father.Right = node;
            }
            _count++;
            InsertFixup(node);
            Changed();
        }

        /// <summary>
        /// Removes and returns the largest key, or null when the tree is empty.
        /// </summary>
        public object RemoveMax
        {
            get { return RemoveEnd(false); }
        }

        /// <summary>
        /// Removes and returns the smallest key, or null when the tree is empty.
        /// </summary>
        public object RemoveMin
        {
            get { return RemoveEnd(true); }
        }

        private object RemoveEnd(bool smallest)
        {
            RBTreeNode node = _root;
            if (node == null)
            {
                return null;
            }
            while ((smallest ? node.Left : node.Right) != null)
            {
                node = smallest ? node.Left : node.Right;
            }
            object key = node.Key;
            Delete(node);
            return key;
        }

        private RBTreeNode Find(object key)
        {
            RBTreeNode node = _root;
            while (node != null)
            {
                int cmp = _comparer.Compare(key, node.Key);
                if (cmp == 0)
                {
                    return node;
                }
                node = cmp < 0 ? node.Left : node.Right;
            }
            return null;
        }

        private void Changed()
        {
            foreach (RBTreeEnumerator enumerator in _enumerators)
            {
                enumerator.Invalidate();
            }
            _enumerators.Clear();
        }

        private static bool IsBlack(RBTreeNode node)
        {
            return node == null || node.Color;
        }

        private void Rotate(RBTreeNode x, bool left)
        {
            RBTreeNode y = left ? x.Right : x.Left;
            RBTreeNode inner = left ? y.Left : y.Right;
            if (left)
            {
                x.Right = inner;
            }
            else
            {
                x.Left = inner;
            }
            if (inner != null)
            {
                inner.Father = x;
            }
            y.Father = x.Father;
            if (x.Father == null)
            {
                _root = y;
            }
            else if (x == x.Father.Left)
            {
                x.Father.Left = y;
            }
            else
            {
                x.Father.Right = y;
            }
            if (left)
            {
                y.Left = x;
            }
            else
            {
                y.Right = x;
            }
            x.Father = y;
        }

        private void InsertFixup(RBTreeNode z)
        {
            while (!IsBlack(z.Father))
            {
                RBTreeNode grand = z.Father.Father;
                bool fatherIsLeft = z.Father == grand.Left;
                RBTreeNode uncle = fatherIsLeft ? grand.Right : grand.Left;
                if (!IsBlack(uncle))
                {
                    z.Father.Color = true;
                    uncle.Color = true;
                    grand.Color = false;
                    z = grand;
                    continue;
                }
                if (z == (fatherIsLeft ? z.Father.Right : z.Father.Left))
                {
                    z = z.Father;
                    Rotate(z, fatherIsLeft);
                }
                z.Father.Color = true;
                grand.Color = false;
                Rotate(grand, !fatherIsLeft);
            }
            _root.Color = true;
        }

        /// <summary>
        /// Removes a node that has at most one child (the smallest or the largest always has).
        /// </summary>
        private void Delete(RBTreeNode z)
        {
            RBTreeNode child = z.Left ?? z.Right;
            RBTreeNode father = z.Father;
            if (child != null)
            {
                child.Father = father;
            }
            bool wasLeft = father != null && z == father.Left;
            if (father == null)
            {
                _root = child;
            }
            else if (wasLeft)
            {
                father.Left = child;
            }
            else
            {
                father.Right = child;
            }
            _count--;
            if (z.Color)
            {
                DeleteFixup(child, father, wasLeft);
            }
            Changed();
        }

        private void DeleteFixup(RBTreeNode x, RBTreeNode father, bool isLeft)
        {
            while (x != _root && IsBlack(x))
            {
                RBTreeNode sibling = isLeft ? father.Right : father.Left;
                if (!IsBlack(sibling))
                {
                    sibling.Color = true;
                    father.Color = false;
                    Rotate(father, isLeft);
                    sibling = isLeft ? father.Right : father.Left;
                }
                if (IsBlack(sibling.Left) && IsBlack(sibling.Right))
                {
                    sibling.Color = false;
                    x = father;
                    father = x.Father;
                    isLeft = father != null && x == father.Left;
                    continue;
                }
                if (IsBlack(isLeft ? sibling.Right : sibling.Left))
                {
                    (isLeft ? sibling.Left : sibling.Right).Color = true;
                    sibling.Color = false;
                    Rotate(sibling, !isLeft);
                    sibling = isLeft ? father.Right : father.Left;
                }
                sibling.Color = father.Color;
                father.Color = true;
                (isLeft ? sibling.Right : sibling.Left).Color = true;
                Rotate(father, isLeft);
                x = _root;
            }
            if (x != null)
            {
                x.Color = true;
            }
        }
    }
}
