using System.Windows.Forms;

namespace com.priroza {
	/// <summary>
	/// A message box that belongs to a window and carries that window's title.
	/// </summary>
	public static class MessageSheet {
		public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon) {
			Control control = owner as Control;
			return MessageBox.Show(owner, text, control != null ? control.Text : string.Empty, buttons, icon);
		}
	}
}
