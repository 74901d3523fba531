/*
 * Tree node holding an untyped key plus parent and child links; both constructors leave the
 * children empty and set Color to true, which the inline comments mark as black.
 */
namespace TELLERA.Utils.Collections
{
    internal class RBTreeNode
    {
        internal object Key { get; set; }
 
        internal RBTreeNode Father { get; set; }
 
        internal RBTreeNode Left { get; set; }
 
        internal RBTreeNode Right { get; set; }
 
        internal bool Color { get; set; }
 
        internal RBTreeNode()
        {
            Key = null;
            Father = null;
            Left = null;
            Right = null;
            Color = true; // black
        }
 
        internal RBTreeNode(object k, RBTreeNode fatherRBTreeNode)
        {
            Key = k;
            Father = fatherRBTreeNode;
            Left = null;
            Right = null;
            Color = true; // black
        }
    }
}
