/*
 * Delegate for the end of sub-item editing, carrying the sender and SubItemEndEditingEventArgs.
 */
namespace com.priroza.udpconfigc
{
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
