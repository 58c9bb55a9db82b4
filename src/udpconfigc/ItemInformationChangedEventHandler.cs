/*
 * Delegate for item-information changes that passes only the sender.
 */
namespace com.priroza.udpconfigc
{
	public delegate void ItemInformationChangedEventHandler(object sender);
}
