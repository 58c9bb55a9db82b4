namespace com.priroza.udpconfigc
{
	using System.Windows.Forms;

	/// <summary>
	/// Provides data for  subitem end editing
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		private string _text = string.Empty;
		private bool _cancel = true;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="item">Item which the user has clicked</param>
		/// <param name="subItem">SubItem which the user has clicked</param>
		/// <param name="display">Display string</param>
		/// <param name="cancel">true if edit was cancelled otherwise false</param>
		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string display, bool cancel) : base(item, subItem)
		{
			// Both initializers are always overwritten here. DisplayText and Cancel have public
			// setters, so an event handler can change them for the raising code to read back.
			_text = display;
			_cancel = cancel;
		}

		/// <summary>
		/// The text to display for the edited subitem.
		/// </summary>
		public string DisplayText
		{
			get { return _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Indicates whether the edit was cancelled.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
	}
}
