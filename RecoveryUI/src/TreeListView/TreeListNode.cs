using System.Collections.Generic;

namespace TELLERA.Recovery.UI.TreeListView
{
	/// <summary>
	/// A row of the tree list: its text and sub-item texts, its child rows, and the navigation of
	/// IParentChildList over them.
	/// </summary>
	public class TreeListNode : IParentChildList
	{
		private readonly List<TreeListNode> m_nodes = new List<TreeListNode>();
		private int m_currentChild = -1;

		public TreeListNode( string text, params string[] subItems )
		{
			Text = text;
			SubItems = new List<string>( subItems );
		}

		public string Text { get; set; }
		public IList<string> SubItems { get; private set; }
		public object Tag { get; set; }
		public bool Expanded { get; set; }
		public bool Selected { get; set; }
		public TreeListNode Parent { get; private set; }

		public IList<TreeListNode> Nodes
		{
			get { return m_nodes.AsReadOnly(); }
		}

		public TreeListNode Add( TreeListNode node )
		{
			node.Parent = this;
			m_nodes.Add( node );
			return node;
		}

		public IParentChildList ParentNode() { return Parent; }

		public IParentChildList PreviousSibling() { return Sibling( -1 ); }

		public IParentChildList NextSibling() { return Sibling( 1 ); }

		private TreeListNode Sibling( int step )
		{
			if ( Parent == null )
				return null;
			int index = Parent.m_nodes.IndexOf( this ) + step;
			return index >= 0 && index < Parent.m_nodes.Count ? Parent.m_nodes[index] : null;
		}

		public IParentChildList FirstChild() { return Child( 0 ); }

		public IParentChildList LastChild() { return Child( m_nodes.Count - 1 ); }

		public IParentChildList NextChild() { return Child( m_currentChild + 1 ); }

		public IParentChildList PreviousChild() { return Child( m_currentChild - 1 ); }

		/// <summary>The child at the index, which becomes the current child; null when out of range.</summary>
		private TreeListNode Child( int index )
		{
			if ( index < 0 || index >= m_nodes.Count )
				return null;
			m_currentChild = index;
			return m_nodes[index];
		}

		public override string ToString() { return Text; }
	}
}
