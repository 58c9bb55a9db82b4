using System.Collections.Generic;
using com.priroza.udpconfigc.UI.Model;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// Enumeration of icon types to use with ShowMessageBox.
	/// </summary>
	public enum MessageBoxIconType {
		/// <summary>
		/// Icon shown by ShowMessageBox; it does not limit the answers offered.
		/// </summary>
		Information, Question, Warning, Error
	}
	/// <summary>
	/// Enumeration of message answer possibilities.
	/// </summary>
	[System.Flags]
	public enum MessageBoxAnswer {
		/// <summary>
		/// Flags values, one bit each, so answers can be combined, e.g. Ok | Cancel is 0x03 and Yes
		/// | No | Cancel is 0x0E.
		/// </summary>
		Ok = 0x01,
		Cancel = 0x02,
		Yes = 0x04,
		No = 0x08,
		Abort = 0x10,
		Retry = 0x20,
		/// <summary>
		/// Each new answer must take the next unused bit (0x80) or combined masks become ambiguous.
		/// </summary>
		Ignore = 0x40
		
	}
	/// <summary>
	/// Delegate for the validation of (file-)passwords to use during password-dialog.
	/// </summary>
	public delegate bool PasswordValidateDelegate(string password, string expectedPassword);
	/// <summary>
	/// Base interface for all View classes to use in the application.
	/// </summary>
	public interface IViewBase {
		/// <summary>
		/// Display a 'standard' message box on the view. Returns the answer given by the user.
		/// </summary>
		MessageBoxAnswer ShowMessageBox(string title, string message, MessageBoxIconType icon, MessageBoxAnswer possibleAnswers, MessageBoxAnswer defaultAnswer);
		/// <summary>
		/// Display a 'standard' file dialog on the view. Returns the selected file name, if successful or String.Empty if user has cancelled.
		/// </summary>
		string ShowFileDialog(string initialDirectory, IEnumerable<IFileNameFilter> filters);
		/// <summary>
		/// Display a 'standard' password dialog on the view. Returns the password entered, if successful or String.Empty, if user has cancelled.
		/// </summary>
		string ShowPasswordDialog(string expectedPassword, PasswordValidateDelegate validate);
	}
}
