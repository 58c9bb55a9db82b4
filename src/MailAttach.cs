/*
 * Plain mutable record of a position, a path and a name.
 */
namespace com.priroza {
	public class MailAttach {
		public int position;
		public string path;
		public string name;
	}
}
