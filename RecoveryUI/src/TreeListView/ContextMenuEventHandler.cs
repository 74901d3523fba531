namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the ContextMenu events.
	/// </summary>
	public delegate void ContextMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
}
