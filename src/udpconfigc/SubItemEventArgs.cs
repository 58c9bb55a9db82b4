namespace com.priroza.udpconfigc
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Provides data for the subitem mouse click and subitem mouse up events of a list view.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		private ListViewItem _item;
		private int _subItemIndex = -1;


		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="item">Item which the user has clicked</param>
		/// <param name="subItem">SubItem which the user has clicked</param>
		public SubItemEventArgs(ListViewItem item, int subItem) : base()
		{
			// The constructor always overwrites the -1 initializer. The index is stored as passed,
			// with no check against the item's subitem count.
			_subItemIndex = subItem;
			_item = item;
		}

		/// <summary>
		/// The index of the subitem that was clicked.
		/// </summary>
		public int SubItem
		{
			get { return _subItemIndex; }
		}
	
		/// <summary>
		/// The item that was clicked.
		/// </summary>
		public ListViewItem Item
		{
			get { return _item; }
		}
	}
}
