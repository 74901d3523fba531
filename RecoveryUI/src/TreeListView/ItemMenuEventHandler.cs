namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the ItemMenu events.
	/// </summary>
	public delegate void ItemMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
} // namespace TELLERA.Recovery.UI.TreeListView
