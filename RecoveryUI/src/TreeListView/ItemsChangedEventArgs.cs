using System;

namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>The rows added to or removed from a tree list.</summary>
	public class ItemsChangedEventArgs : EventArgs
	{
		public ItemsChangedEventArgs( TreeListNode node )
		{
			Node = node;
		}

		public TreeListNode Node { get; private set; }
	}
}
