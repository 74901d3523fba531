namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// Specifies how to resize all columns in TreeListView.
	/// </summary>
	public enum ColumnScaleStyle
	{
		/// <summary>
		/// The column is resized with a size which has the same ratio as before.
		/// </summary>
		Slide,
		/// <summary>
		/// The column is resized with a size that is in proportion to the difference between current and previous area size.
		/// </summary>
		Spring
	}
} // namespace TELLERA.Recovery.UI.TreeListView
