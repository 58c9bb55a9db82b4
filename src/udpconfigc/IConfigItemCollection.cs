using System.Collections.Generic;

namespace com.priroza.udpconfigc
{
	/// <summary>
	/// Represents a read-only list of configuration items,
	/// children of one containing configuration item
	/// </summary>
	public interface IConfigItemCollection : ICollection<IConfigItem>
	{
		/// <summary>
		/// Returns whether the item was removed, like ICollection.Remove.
		/// </summary>
		bool RecursiveRemove(IConfigItem item);

		IConfigItem[] ToArray();
	}
}
