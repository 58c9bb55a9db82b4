/*
 * Plain mutable record of an id, date, sender, subject, unread flag and atts.
 */
using System;

namespace com.priroza {
	public class MailEnvelop {
		public string id;
		public DateTime date;
		public string from;
		public string subject;
		public bool unread;
		public int atts;
	}
}
