namespace com.priroza.udpconfigc
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;

	/// <summary>
	/// A collection of localized message strings for use within the application.
	/// </summary>
	public class MsgCatalog
	{
		#region Class members

		/// <summary>
		/// The language code of the language that the original C-format strings are in.
		/// </summary>
		private string languageCode;
		/// <summary>
		/// Indicates whether the MsgCatalog contains unsaved modifications.
		/// </summary>
		private bool modified;
		/// <summary>
		/// The base directory from which the MsgCatalog was loaded.
		/// </summary>
		private string baseDirectory;

		/// <summary>
		/// Internal hash dictionary used for messages from PO files.
		/// </summary>
		private Dictionary<L.Key, string> dictionary = new Dictionary<L.Key, string>();

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a MsgCatalog.
		/// </summary>
		/// <param name="languageCode">
		/// The language that the gettext translations are in.
		/// </param>
		/// <param name="baseDirectory">
		/// The base directory that files are read from and written to.
		/// </param>
		private MsgCatalog(string languageCode, string baseDirectory)
		{
			// Private, so catalogs come only from ReadPoFile, which also sets the timestamps and
			// fills the dictionary.
			this.languageCode = languageCode;
			this.baseDirectory = baseDirectory;
		}

		#endregion

		#region Static public methods

		/// <summary>
		/// Returns a MsgCatalog from a po file associated with languageCode.
		/// </summary>
		/// <param name="languageCode">
		/// The language for the messages.
		/// </param>
		/// <returns>
		/// A MsgCatalog for the specified language or null if no such
		/// catalog could be returned.
		/// </returns>
		public static MsgCatalog ReadPoFile(string languageCode)
		{
			MsgCatalog msgCatalog = null;

			// When a "localization" folder is found near the assembly, only that folder is read.
			// The user copy in the application data folder is then ignored, and WritePoFile writes
			// back to the same folder.
			string localizationFolder = DevelopmentLocalizationFolder;
			if (localizationFolder != null)
			{
				msgCatalog = ReadPoFile(languageCode, localizationFolder);
			}
			else
			{
				// First look for a modified po file.
				MsgCatalog modifiedCatalog = ReadPoFile(languageCode, Constants.CompanyApplicationDataFolder);
				// Each read returns null on any failure, so a missing or unparsable file on either
				// side just drops out.
				MsgCatalog originalCatalog = ReadPoFile(languageCode, Constants.AssemblyFolder);

				// If both catalogs are available, return whichever is newer.
				msgCatalog = originalCatalog;
				// The user copy wins only when the installed copy also loaded and has an older
				// last-write time. If the installed copy is missing, null is returned even when a
				// user copy exists.
				if (modifiedCatalog != null && originalCatalog != null &&
					modifiedCatalog.InstallTime > originalCatalog.InstallTime)
				{
					msgCatalog = modifiedCatalog;
				}
			}
            
			return msgCatalog;
		}

		/// <summary>
		/// Returns a MsgCatalog from a po file associated with languageCode.
		/// </summary>
		/// <param name="languageCode">
		/// The language for the messages.
		/// </param>
		/// <param name="baseDirectory">
		/// The base directory for the language catalog to read from.
		/// </param>
		/// <returns>
		/// A MsgCatalog for the specified language or null if no such
		/// catalog could be returned.
		/// </returns>
		private static MsgCatalog ReadPoFile(string languageCode, string baseDirectory)
		{
			// Create a new catalog this time.
			MsgCatalog msgCatalog = new MsgCatalog(languageCode, baseDirectory);
			// A missing or unreadable file, a parse exception, a missing header entry or an
			// unparsable revision date all yield null rather than an exception.
			try
			{
				// Determine file timestamps before reading file.
				string poFilePath = Path.Combine(baseDirectory, PoFileName(languageCode));
				// InstallTime is the last-write time that the public ReadPoFile compares between
				// the two copies.
				msgCatalog.InstallTime = File.GetLastWriteTimeUtc(poFilePath);
				msgCatalog.CreationTime = File.GetCreationTimeUtc(poFilePath);

				using (StreamReader reader = new StreamReader(poFilePath))
				{
					PoFile.Parse(reader, msgCatalog);
				}

				// The header is stored under a null context and an empty msgid. The indexer throws
				// when it is absent, and the catch turns that into a null catalog.
				msgCatalog.EditTime = GetEditTime(msgCatalog.dictionary[new L.Key(null, "")]);
			}
			catch
			{
				msgCatalog = null;
			}

			return msgCatalog;
		}
        
		/// <summary>
		/// Writes the msgCatalog to an existing po file.
		/// </summary>
		/// <param name="msgCatalog">
		/// The catalog to write.
		/// </param>
		/// <param name="force">
		/// Indicates whether to force writing of the file.
		/// </param>
		public static void WritePoFile(MsgCatalog msgCatalog, bool force)
		{
			string localizationFolder = DevelopmentLocalizationFolder;
			// Edits go to the development localization folder when one exists, otherwise to the
			// application data folder, and never to the assembly folder.
			WritePoFile(msgCatalog, (localizationFolder == null) ? Constants.CompanyApplicationDataFolder : localizationFolder, force);
		}

		/// <summary>
		/// Writes the msgCatalog to an existing po file.
		/// </summary>
		/// <param name="msgCatalog">
		/// The catalog to write.
		/// </param>
		/// <param name="baseDirectory">
		/// The base directory of the language catalog to overwrite.
		/// </param>
		/// <param name="force">
		/// Indicates whether to force writing of the file.
		/// </param>
		private static void WritePoFile(MsgCatalog msgCatalog, string baseDirectory, bool force)
		{
			// Only write file if catalog is modified, or forced.
			if (msgCatalog.Modified || force)
			{
				// The source is the file the catalog was read from, and the destination may be
				// another folder. Comments, ordering and entry layout are copied from the source;
				// only msgstr values come from the catalog.
				string inPath = Path.Combine(msgCatalog.baseDirectory, PoFileName(msgCatalog.languageCode));
				string outPath = Path.Combine(baseDirectory, PoFileName(msgCatalog.languageCode));
				// Always write first to a new file.
				string newPath = outPath + ".new";
				// The reader is closed before the replace loop, so when source and destination are
				// the same file it is no longer held open.
				using (StreamReader reader = new StreamReader(inPath))
				{
					// On a first save the po folder under the application data folder may not
					// exist yet.
					Directory.CreateDirectory(Path.GetDirectoryName(outPath));
					using (StreamWriter writer = new StreamWriter(newPath))
					{
						PoFile.Write(reader, writer, msgCatalog);
					}
				}

				// Replace the original po file with the new one.
				for (int i = 0; i < 10; ++i)
				{
					// Replacing can fail while another process holds the file. There are up to 10
					// attempts 500 ms apart (about 4.5 s in all), then the last exception is
					// rethrown and Modified stays true.
					try
					{
						if (File.Exists(outPath))
						{
							// No backup file is kept; the ".new" file is consumed by either call.
							File.Replace(newPath, outPath, null);
						}
						else
						{
							File.Move(newPath, outPath);
						}
					}
					catch (Exception x)
					{
						if (i < 9)
						{
							System.Threading.Thread.Sleep(500);
							continue;
						}
						else
						{
							throw x;
						}
					}
					// Reached only when the replace or move succeeded.
					break;
				}

				// Reset modification flag.
				msgCatalog.Modified = false;
			}
		}
        
		/// <summary>
		/// Returns an appropriate file name, or null, of a PO file to write edits to.
		/// Null is returned if the PO file should be written in-place to the assembly
		/// folder (as when running within a development environment).
		/// </summary>
		/// <param name="includeOlderFile">
		/// True to return an existing modified po file regardless of its age; otherwise returns
		/// a modified po file only if it is considered to be newer than the original po file.
		/// </param>
		/// <returns>
		/// An appropriate file name, or null.
		/// </returns>
		public string GetModifiedPoFileName(bool includeOlderFile)
		{
			// Stays null in development mode and when no user copy exists.
			string fileName = null;

			if (DevelopmentLocalizationFolder == null)
			{
				string cachedOutFileName = Path.Combine(Constants.CompanyApplicationDataFolder, PoFileName(this.languageCode));
				string originalFileName = Path.Combine(Constants.AssemblyFolder, PoFileName(this.languageCode));
				// A user copy counts only if its last-write time is later than the installed
				// copy's, unless includeOlderFile is set.
				if (cachedOutFileName != null && originalFileName != null && File.Exists(cachedOutFileName) &&
					(File.GetLastWriteTimeUtc(cachedOutFileName) > File.GetLastWriteTimeUtc(originalFileName) ||
					includeOlderFile))
				{
					fileName = cachedOutFileName;
				}
			}

			return fileName;
		}

		/// <summary>
		/// Gets the edit time from metaInfo.
		/// </summary>
		/// <param name="metaInfo">
		/// The meta information of the file.
		/// </param>
		/// <returns>
		/// The edit time.
		/// </returns>
		private static DateTime GetEditTime(string metaInfo)
		{
			// MinValue means no revision date was found, and PatchEditTime then leaves the header
			// unchanged.
			DateTime editTime = DateTime.MinValue;
			if (metaInfo != null)
			{
				using (StringReader reader = new StringReader(metaInfo))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						line = line.Trim();
						// If several lines match, the last one wins. DateTime.Parse uses the
						// current culture and throws on a bad value.
						if (line.StartsWith("PO-Revision-Date:"))
						{
							editTime = DateTime.Parse(line.Replace("PO-Revision-Date:", ""));
						}
					}
				}
			}
			return editTime;
		}

		/// <summary>
		/// Returns metaInfo patched with the specified edit time.
		/// </summary>
		/// <param name="metaInfo">
		/// The header information of a PO file.
		/// </param>
		/// <param name="editTime">
		/// The new edit time.
		/// </param>
		/// <returns>
		/// The patched header information.
		/// </returns>
		private static string PatchEditTime(string metaInfo, DateTime editTime)
		{
			string patchedMetaInfo = metaInfo;
			if (metaInfo != null && editTime != DateTime.MinValue)
			{
				using (StringReader reader = new StringReader(metaInfo))
				{
					// Every rebuilt line, the last one included, ends with Environment.NewLine.
					patchedMetaInfo = string.Empty;
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.Trim().StartsWith("PO-Revision-Date:"))
						{
							// "zz" gives the signed two-digit hour offset and "00" is literal, so
							// 14:05 at offset +2 h gives "14:05+0200". The offset minutes are
							// always written as 00.
							line = "PO-Revision-Date: " + editTime.ToString("yyyy-MM-dd HH:mmzz00");
						}
						patchedMetaInfo += line + Environment.NewLine;
					}
				}
			}
			return patchedMetaInfo;
		}

		#endregion

		#region Static private methods

		/// <summary>
		/// Gets the localization folder for the MsgCatalog class, or null if running outside
		/// of a recognized development environment.
		/// </summary>
		private static string DevelopmentLocalizationFolder
		{
			get
			{
				// Find the "localization" folder within five directories relative to the assembly folder.
				// This works for the typical development environment as well as when the application
				// is deployed with executable and localization portions in the same parent directory.
				string dirPath = Constants.AssemblyFolder;
				// Checks one to five parent levels. The assembly folder itself is never checked,
				// because the first step already goes up. The file system is probed on every
				// access.
				for (int i = 0; i < 5; ++i)
				{
					dirPath = Path.Combine(dirPath, ".."); // iterate up a directory each time
					string testPath = Path.Combine(dirPath, "localization");
					if (Directory.Exists(testPath))
					{
						return testPath;
					}
				}
                
				return null;
			}
		}

		/// <summary>
		/// Returns the file name of the associated PO file.
		/// </summary>
		/// <param name="languageCode">
		/// The language code to use.
		/// </param>
		/// <returns>
		/// The relative path of the PO file.
		/// </returns>
		private static string PoFileName(string languageCode)
		{
            // For example, "de" gives "po\de.po", relative to a base directory.
            return Path.Combine("po", languageCode + ".po");
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the time that the catalog was installed.
		/// </summary>
		public DateTime InstallTime
		{
			get; private set;
		}

		/// <summary>
		/// Gets the time that the catalog was created.
		/// </summary>
		public DateTime CreationTime
		{
			get; private set;
		}

		/// <summary>
		/// Gets the time that the catalog was last edited.
		/// </summary>
		public DateTime EditTime
		{
			get; private set;
		}

		/// <summary>
		/// Gets or sets whether the catalog has unsaved modifications.
		/// </summary>
		public bool Modified
		{
			get
			{
				return this.modified;
			}
			private set
			{
				this.modified = value;
			}
		}

		#endregion

		#region Public add, get, set and list methods

		/// <summary>
		/// Adds the message to the catalog.
		/// </summary>
		/// <param name="msgCtxt">
		/// The message key context. May be null for a gettext operation.
		/// </param>
		/// <param name="msgId">
		/// The message key identifier, which is the original format string.
		/// </param>
		/// <param name="msgStr">
		/// The message value/translation.
		/// </param>
		public void Add(string msgCtxt, string msgId, string msgStr)
		{
			try
			{
				// On a duplicate key, Dictionary.Add throws and the exception is swallowed, so the
				// first occurrence is kept.
				this.dictionary.Add(new L.Key(msgCtxt, msgId), msgStr);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns a message value from the catalog, or null if no such
		/// message is contained therein.
		/// </summary>
		/// <param name="msgKey">
		/// The key of the message entry whose formatted message is desired.
		/// </param>
		/// <returns>
		/// The message value/translation.
		/// </returns>
		public string Get(L.Key msgKey)
		{
			// Retrieve a message from the po file.
			string msgStr;
			// An empty translation is treated like a missing one, so GetOrDefault falls back to
			// the msgid for untranslated entries.
			if (!this.dictionary.TryGetValue(msgKey, out msgStr))
			{
				msgStr = null;
			}
			else if (string.IsNullOrEmpty(msgStr))
			{
				msgStr = null;
			}

			// Patch the header with the desired edit time.
			if (msgKey.MsgId == "" && !string.IsNullOrEmpty(msgStr)) // Only do this for the header message.
			{
				msgStr = PatchEditTime(msgStr, this.EditTime);
			}

			return msgStr;
		}

		/// <summary>
		/// Returns a message value from the catalog, or null if no such
		/// message is contained therein.
		/// </summary>
		/// <param name="msgCtxt">
		/// The message key context. May be null for a gettext operation.
		/// </param>
		/// <param name="msgId">
		/// The message key identifier, which is the original format string.
		/// </param>
		/// <returns>
		/// The message value/translation.
		/// </returns>
		public string Get(string msgCtxt, string msgId)
		{
			return Get(new L.Key(msgCtxt, msgId));
		}

		/// <summary>
		/// Returns a message value from the catalog, or the msgId parameter
		/// if no such message is contained therein.
		/// </summary>
		/// <param name="msgKey">
		/// The key of the message entry whose formatted message is desired.
		/// </param>
		/// <returns>
		/// The message value/translation.
		/// </returns>
		public string GetOrDefault(L.Key msgKey)
		{
			// Retrieve a message from the po file.
			string msgStr = this.Get(msgKey);
			if (msgStr == null)
			{
				// The fallback is the untranslated original string.
				msgStr = msgKey.MsgId;
			}
			return msgStr;
		}

		/// <summary>
		/// Returns a message value from the catalog, or the msgId parameter
		/// if no such message is contained therein.
		/// </summary>
		/// <param name="msgCtxt">
		/// The message key context. May be null for a gettext operation.
		/// </param>
		/// <param name="msgId">
		/// The message key identifier, which is the original format string.
		/// </param>
		/// <returns>
		/// The message value/translation.
		/// </returns>
		public string GetOrDefault(string msgCtxt, string msgId)
		{
			return GetOrDefault(new L.Key(msgCtxt, msgId));
		}

		/// <summary>
		/// Sets the message identified by msgKey to be the new value in newMsgStr.
		/// </summary>
		/// <param name="msgKey">
		/// The key of the message entry whose formatted message is to be set.
		/// </param>
		/// <param name="newMsgStr">
		/// The new message format translation.
		/// </param>
		public void Set(L.Key msgKey, string newMsgStr)
		{
			// Do nothing if nothing changes.
			if (Get(msgKey) != newMsgStr)
			{
				// The check above compares against Get's normalized value, so null and an empty
				// stored translation count as equal. Remove then Add both inserts new keys and
				// replaces existing ones.
				this.dictionary.Remove(msgKey);
				this.dictionary.Add(msgKey, newMsgStr);
				Modified = true;
			}
		}

		/// <summary>
		/// Sets the message identified by msgKey to be the new value in newMsgStr.
		/// </summary>
		/// <param name="msgCtxt">
		/// The message key context. May be null for a gettext operation.
		/// </param>
		/// <param name="msgId">
		/// The message key identifier, which is the original format string.
		/// </param>
		/// <param name="newMsgStr">
		/// The new message format translation.
		/// </param>
		public void Set(string msgCtxt, string msgId, string newMsgStr)
		{
			Set(new L.Key(msgCtxt, msgId), newMsgStr);
		}

		/// <summary>
		/// Gets an enumeration of all msgIds.
		/// </summary>
		public IEnumerable<L.Key> Keys
		{
			get
			{
				// This is a live view of the dictionary keys. Calling Set that changes a value
				// while enumerating invalidates the enumerator.
				return this.dictionary.Keys;
			}
		}

		#endregion
	}

	/// <summary>
	/// Utility class for formatting PO files.
	/// </summary>
	public static class PoFile
	{
		#region Private members

		/// <summary>
		/// Reader state enumeration.
		/// </summary>
		private enum State
		{
			/// <summary>
			/// The state records which field a following bare quoted line continues.
			/// </summary>
			Idle,
			InMsgCtxt,
			InMsgId,
			InMsgStr,
		}

		/// <summary>
		/// Returns line with all escaped characters decoded.
		/// </summary>
		/// <param name="line">
		/// The line to decode.
		/// </param>
		/// <param name="offset">
		/// The offset of the character following the start of the
		/// encoded string. This is usually just after a space.
		/// </param>
		/// <returns>
		/// The decoded string.
		/// </returns>
		private static string DecodeString(string line, int offset)
		{
			StringBuilder text = new StringBuilder();
			for (;;)
			{
				// Several quoted segments on one line are concatenated, and text outside the
				// quotes is ignored.
				int openQuote = line.IndexOf('"', offset);
				if (openQuote < 0)
				{
					break;
				}

				// Skip escaped quote characters to find the closing quote.
				int closeQuote = line.IndexOf('"', openQuote + 1);
				while (closeQuote >= 0 && IsEscaped(line, closeQuote))
				{
					closeQuote = line.IndexOf('"', closeQuote + 1);
				}

				// Test for EOL or an unterminated string.
				if (closeQuote < 0 || IsEscaped(line, closeQuote))
				{
					// An unterminated segment ends decoding and keeps what was decoded so far.
					break;
				}

				// Reverse any escaped control characters in one pass, so that an escaped backslash
				// followed by n stays a backslash and an n.
				text.Append(Regex.Replace(line.Substring(openQuote + 1, closeQuote - (openQuote + 1)), @"\\([\\""nt])",
					m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value));

				// Advance parsing location.
				offset = closeQuote + 1;
			}

			return text.ToString();
		}

		/// <summary>
		/// A quote is escaped when an odd number of backslashes stand before it; an even number
		/// are escaped backslashes themselves. The opening quote ends the run of backslashes.
		/// </summary>
		private static bool IsEscaped(string line, int index)
		{
			int backslashes = 0;
			while (line[index - backslashes - 1] == '\\')
			{
				backslashes++;
			}
			return (backslashes % 2) == 1;
		}

		/// <summary>
		/// Returns the input string fully encoded for PO files.
		/// </summary>
		/// <param name="s">
		/// The string to encode.
		/// </param>
		/// <returns>
		/// The encoded string.
		/// </returns>
		/// <remarks>
		/// This method creates a multi-line string for proper readability of
		/// strings that contain new line characters.
		/// </remarks>
		private static string EncodeString(string s)
		{
			// "a\nb" becomes three lines: "", "a\n", "b". "x" stays "x", and null gives "". A
			// "\r\n" or a lone "\r" also ends a line and is written as \n.
			StringBuilder text = new StringBuilder();

			// Always add the starting quote character.
			text.Append("\"");

			// Add the string body, if it isn't empty
			if (s != null)
			{
				// Use a StringReader to split the string into multiple lines.
				// Output an escaped newline after each line, if applicable,
				// and then start a new line.
				StringReader reader = new StringReader(s);
				string line;
				bool first = true;
				while ((line = reader.ReadLine()) != null)
				{
					if (!first)
					{
						text.AppendLine("\\n\"");
						text.Append("\"");
					}
					else if (reader.Peek() != -1)
					{
						text.AppendLine("\"");
						text.Append("\"");
					}
					first = false;
					// Backslashes are escaped first, so the backslashes added for quotes and tabs
					// are not doubled.
					text.Append(line.
						Replace("\\", "\\\\").
						Replace("\"", "\\\"").
						Replace("\t", "\\t"));
				}

				// If the last character is a new line, it must be escaped
				// and finally placed into an empty string.
				if (s[s.Length - 1] == '\n')
				{
					text.Append("\\n");
				}
			}

			// Always end the string with an ending quote and a linefeed.
			text.AppendLine("\"");

			return text.ToString();
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Parses the po file contained by reader and populates a MsgCatalog object.
		/// </summary>
		/// <param name="reader">
		/// The text reader associated with the input file.
		/// </param>
		/// <param name="msgCatalog">
		/// The message catalog to populate.
		/// </param>
		public static void Parse(TextReader reader, MsgCatalog msgCatalog)
		{
			State state = State.Idle;
			string msgCtxt = null;
			string msgId = null;
			string msgStr = null;

			for (;;)
			{
				string line = reader.ReadLine();
				// A blank line or EOF ends the entry. This check runs before Trim, so a line
				// holding only spaces does not end an entry.
				if (string.IsNullOrEmpty(line))
				{
					// A blank line indicates the end of an entry, if we have one.
					if (msgId != null)
					{
						// Without a msgstr line the entry is added with a null translation.
						// msgCtxt stays null when there is no msgctxt.
						msgCatalog.Add(msgCtxt, msgId, msgStr);
					}
					msgCtxt = null;
					msgId = null;
					msgStr = null;

					// Determine whether to keep reading.
					if (line == null)
					{
						break; // EOF.
					}

					// Otherwise, continue.
					continue;
				}
				else
				{
					line = line.Trim();
				}
				// All comment lines are skipped, including "#~" obsolete entries.
				if (!line.StartsWith("#"))
				{
					if (line.StartsWith("msgctxt "))
					{
						msgCtxt = DecodeString(line, "msgctxt ".Length);
						state = State.InMsgCtxt;
					}
					else if (line.StartsWith("msgid "))
					{
						msgId = DecodeString(line, "msgid ".Length);
						state = State.InMsgId;
					}
					else if (line.StartsWith("msgstr "))
					{
						msgStr = DecodeString(line, "msgstr ".Length);
						state = State.InMsgStr;
					}
					else
					{
						// A line that starts with no keyword continues whichever field was last
						// opened.
						switch (state)
						{
							case State.Idle:
								break;
							case State.InMsgCtxt:
								msgCtxt += DecodeString(line, 0);
								break;
							case State.InMsgId:
								msgId += DecodeString(line, 0);
								break;
							case State.InMsgStr:
								msgStr += DecodeString(line, 0);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a new po file to writer and updates translation entries with strings from
		/// a MsgCatalog object.
		/// </summary>
		/// <param name="reader">
		/// The text reader associated with the input file.
		/// </param>
		/// <param name="writer">
		/// The text writer associated with the output file.
		/// </param>
		/// <param name="msgCatalog">
		/// The message catalog to source translation strings from.
		/// </param>
		public static void Write(TextReader reader, TextWriter writer, MsgCatalog msgCatalog)
		{
			// Mirrors Parse, but buffers each entry's raw lines so everything except the msgstr
			// lines is copied. Leading whitespace is kept, and line breaks become
			// Environment.NewLine.
			State state = State.Idle;
			string msgCtxt = null;
			string msgId = null;
			string msgStr = null;

			// Collect the input file line by line until a complete entry is available.
			string entry = string.Empty;
			// These are character offsets into entry that bound the msgstr line and its
			// continuation lines; -1 means no msgstr has been seen.
			int msgStrIndex = -1;
			int msgStrEnd = -1;
			for (;;)
			{
				string line = reader.ReadLine();
				if (string.IsNullOrEmpty(line))
				{
					// A blank line indicates the end of an entry, if we have one.
					if (msgStrIndex >= 0 && msgId != null)
					{
						// With CRLF breaks, the entry `msgid "a"`, `msgstr ""`, `"b"` gives
						// msgStrIndex 11 and msgStrEnd 27, and characters 11 to 27 are replaced.
						writer.Write(entry.Substring(0, msgStrIndex));
						writer.Write("msgstr ");
						// A missing or empty translation is written as "". The header is written
						// with its revision date patched.
						writer.Write(EncodeString(msgCatalog.Get(msgCtxt, msgId)));
						// Lines after the msgstr block, such as trailing comments, are copied as
						// they were.
						writer.Write(entry.Substring(msgStrEnd));
					}
					else
					{
						// Write the complete throughput entry as-is.
						writer.Write(entry);
					}
					msgCtxt = null;
					msgId = null;
					msgStr = null;
					entry = string.Empty;
					msgStrIndex = -1;
					msgStrEnd = -1;

					// Step output file to next line and determine whether to keep reading.
					if (line == null)
					{
						break; // EOF.
					}
					// Each blank line is written as one line break, so runs of blank lines are
					// kept. No break is added at EOF, because entry already ends with one.
					writer.WriteLine();
                    
					// Otherwise, continue.
					continue;
				}
				else
				{
					// Taken before appending, so a msgstr line's start offset is known.
					int previousEntryLength = entry.Length;
					entry += line;
					entry += Environment.NewLine;
					int entryLength = entry.Length;
					line = line.Trim();
					if (!line.StartsWith("#"))
					{
						if (line.StartsWith("msgctxt "))
						{
							msgCtxt = DecodeString(line, "msgctxt ".Length);
							state = State.InMsgCtxt;
						}
						else if (line.StartsWith("msgid "))
						{
							msgId = DecodeString(line, "msgid ".Length);
							state = State.InMsgId;
						}
						else if (line.StartsWith("msgstr "))
						{
							msgStrIndex = previousEntryLength;
							msgStrEnd = entryLength;
							msgStr = DecodeString(line, "msgstr ".Length);
							state = State.InMsgStr;
						}
						else
						{
							switch (state)
							{
								case State.Idle:
									break;
								case State.InMsgCtxt:
									msgCtxt += DecodeString(line, 0);
									break;
								case State.InMsgId:
									msgId += DecodeString(line, 0);
									break;
								case State.InMsgStr:
									// Continuation lines extend the replaced range, so an old
									// multi-line translation is dropped as a whole.
									msgStrEnd = entryLength;
									msgStr += DecodeString(line, 0);
									break;
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
