/*
 * Delegate for sub-item events, carrying the sender and SubItemEventArgs.
 */
namespace com.priroza.udpconfigc
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
