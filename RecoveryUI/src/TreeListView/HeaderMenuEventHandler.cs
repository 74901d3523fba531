namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the HeaderMenu events.
	/// </summary>
	public delegate void HeaderMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
} // namespace TELLERA.Recovery.UI.TreeListView
