namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Represents the method that will handle the ItemsChanged event.
	/// </summary>
	public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);
} // namespace TELLERA.Recovery.UI.TreeListView
