namespace com.priroza.udpconfigc.UI.Model
{
	/// <summary>
	/// Represents a file name filter
	/// </summary>
	public interface IFileNameFilter
	{
		#region PROPERTIES
		/// <summary>
		/// A human-readable description of the filter.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// The filter text, for example "*.txt".
		/// </summary>
		string Pattern { get; set; }
		#endregion
	}
}
