/*
 * Delegate for sub-item collection changes, carrying the sender and
 * SubItemCollectionChangedEventArgs.
 */
namespace com.priroza.udpconfigc
{
	public delegate void SubItemCollectionChangedEventHandler(object sender, SubItemCollectionChangedEventArgs e);
}
