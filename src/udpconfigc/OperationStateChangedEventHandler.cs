/*
 * Delegate for operation-state changes, carrying the sender and OperationStateChangedEventArgs.
 */
namespace com.priroza.udpconfigc
{
	public delegate void OperationStateChangedEventHandler(object sender, OperationStateChangedEventArgs e);
}
