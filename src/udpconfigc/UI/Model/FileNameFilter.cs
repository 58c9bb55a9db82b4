/*
 * A plain holder pairing a file filter's description with its pattern, both settable after
 * construction.
 */
namespace com.priroza.udpconfigc.UI.Model
{
	public class FileNameFilter : IFileNameFilter
	{
		public FileNameFilter( string description, string pattern )
		{
			Description = description;
			Pattern     = pattern;
		}

		public string Description { get; set; }
		public string Pattern     { get; set; }
	}
}
