namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Specifies the selection modes for TreeListView.
	/// </summary> 	
	public enum MultiSelectMode
	{
		/// <summary>
		/// Only one item can be selected.
		/// </summary>
		Single,
		/// <summary>
		/// Items can be selected in a range by holding down the SHIFT key.
		/// </summary>
		Range,
		/// <summary>
		/// Items can be selected individually by holding down the CTRL key.
		/// Items can also be selected in a range by holding down the SHIFT key.
		/// </summary>
		Selective
	}
} // namespace TELLERA.Recovery.UI.TreeListView
