/*
 * Defines tree navigation in which each call returns a parent, sibling or child node of the same
 * interface.
 */
namespace TELLERA.Recovery.UI.TreeListView
{
	public interface IParentChildList
	{
		IParentChildList ParentNode();
		IParentChildList PreviousSibling();
		IParentChildList NextSibling();
		IParentChildList FirstChild();
		IParentChildList NextChild();
		IParentChildList PreviousChild();
		IParentChildList LastChild(); 
	}
}
