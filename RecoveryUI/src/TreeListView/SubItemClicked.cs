namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the SubItemClicked event.
	/// </summary>
	public delegate void SubItemClicked(object sender, TreeListNode node, int inx, System.Windows.Forms.MouseEventArgs me);
} // namespace TELLERA.Recovery.UI.TreeListView
