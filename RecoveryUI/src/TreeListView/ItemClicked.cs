namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the ItemClicked event.
	/// </summary>
	public delegate void ItemClicked(object sender, TreeListNode node, System.Windows.Forms.MouseEventArgs me);
} // namespace TELLERA.Recovery.UI.TreeListView
