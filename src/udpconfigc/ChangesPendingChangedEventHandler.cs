/*
 * Delegate for changes-pending notifications, carrying the sender and
 * ChangesPendingChangedEventArgs.
 */
namespace com.priroza.udpconfigc
{
	public delegate void ChangesPendingChangedEventHandler(object sender, ChangesPendingChangedEventArgs e);
}
