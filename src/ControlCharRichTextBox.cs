/*
 * Shows spaces and line breaks as visible markers while ShowControlChars is on, and keeps Text and
 * copied text free of them. Each space is displayed as a middle dot followed by a zero-width
 * space, and each newline as a pilcrow followed by the newline. After an edit, OnTextChanged
 * repairs the pair at the caret and rebuilds the display. OnSelectionChanged keeps the caret out
 * of the middle of a pair.
 */
using System;
using System.Windows.Forms;

namespace com.priroza {
	public class ControlCharRichTextBox : RichTextBox {

		/// <summary>
		/// Set while this class writes base.Text or SelectionStart itself, so both change handlers
		/// skip their repairs for that write.
		/// </summary>
		bool patchingText;
		int lastSelectionStart;
		bool showControlChars;

		public ControlCharRichTextBox()
			: base() {
		}

		public bool ShowControlChars {
			get { return showControlChars; }
			set {
				// Read before the flag changes, so the markers are stripped under the old mode and
				// the text is re-rendered in the new one.
				string text = Text;
				showControlChars = value;
				Text = text;
			}
		}

		public override string Text {
			get {
				string ret = base.Text;
				if (ShowControlChars) {
					ret = RemoveControlChars(ret);
				}
				return ret;
			}
			set {
				if (ShowControlChars) {
					patchingText = true;
					base.Text = AddControlChars(value);
					patchingText = false;
				} else {
					base.Text = value;
				}
			}
		}

		private string AddControlChars(string text) {
			if (text == null) {
				return null;
			} else {
				return text.Replace(" ", "·\u200B").Replace("\n", "¶\n");
			}
		}

		private string RemoveControlChars(string text) {
			int tempPos = 0;
			return RemoveControlChars(text, ref tempPos);
		}

		private string RemoveControlChars(string text, ref int pos) {
			// pos is a caret index in displayed text. The final Replace does not adjust it,
			// because AddControlChars restores every pair and so brings the indexes back into
			// line.
			text = FixIncompleteMultiCharSequences(text, ref pos, "\n", "¶", "\n");
			text = FixIncompleteMultiCharSequences(text, ref pos, " ", "·", "\u200B");
			return text.Replace("·\u200B", " ").Replace("¶\n", "\n");
		}

		private string FixIncompleteMultiCharSequences(string text, ref int pos, string s0, string s1, string s2) {
			if (text != null) {
				if (pos >= s0.Length && text.Substring(pos - s0.Length, s0.Length) == s0 &&
					(pos < (s1.Length + s2.Length) || text.Substring(pos - (s1.Length + s2.Length), s1.Length) != s1)) {
					// clear incomplete s0 sequence
					text = text.Remove(pos - s0.Length, s0.Length);
					pos -= s0.Length;
					// insert proper s1
					text = text.Insert(pos, s1);
					pos += s1.Length;
					// insert proper s2
					text = text.Insert(pos - s0.Length + s1.Length, s2);
					pos += s2.Length;
				} else
					if (pos >= s1.Length && text.Substring(pos - s1.Length, s1.Length) == s1 &&
					(pos >= (text.Length) || text.Substring(pos, s2.Length) != s2)) {
						// clear isolated s1 sequence
						text = text.Remove(pos - s1.Length, s1.Length);
						pos -= s1.Length;
					} else
						if (pos < text.Length && text.Substring(pos, s2.Length) == s2 &&
						(pos < s1.Length || text.Substring(pos - s1.Length, s1.Length) != s1)) {
							// clear isolated s2 sequence
							text = text.Remove(pos, s2.Length);
						}
			}
			return text;
		}

		/// <summary>
		/// A caret between s1 and s2 is moved out of the pair. In "a¶\nb", stepping left from 3
		/// lands on 2, which equals lastPos minus 1, so it goes to 1. Stepping right from 1 to 2
		/// goes on to 3.
		/// </summary>
		private int FixCursorPositionInMultiCharSequence(string text, int lastPos, int pos, string s1, string s2) {
			if (text != null && pos >= s1.Length && text.Substring(pos - s1.Length, s1.Length) == s1 &&
				(pos <= (text.Length - s2.Length) && text.Substring(pos, s2.Length) == s2)) {
				// skip the original sequence, opposite directions.
				if (pos >= s1.Length && pos == lastPos - s2.Length) {
					pos -= s1.Length;
				} else
					if (pos <= (text.Length - s2.Length)) {
						pos += s2.Length;
					}
			}
			return pos;
		}

		protected override void OnTextChanged(EventArgs e) {
			if (!patchingText && ShowControlChars) {
				int pos = SelectionStart;
				// The repaired text is written back under patchingText so that this handler does
				// not run again on its own write.
				string text = RemoveControlChars(base.Text, ref pos);
				patchingText = true;
				base.Text = AddControlChars(text);
				SelectionStart = pos;
				patchingText = false;
			}
			base.OnTextChanged(e);
		}

		protected override void OnSelectionChanged(EventArgs e) {
			if (ShowControlChars && !patchingText) {
				int pos = SelectionStart;
				string text = base.Text;
				pos = FixCursorPositionInMultiCharSequence(text, lastSelectionStart, pos, "¶", "\n");
				pos = FixCursorPositionInMultiCharSequence(text, lastSelectionStart, pos, "·", "\u200B");
				patchingText = true;
				SelectionStart = pos;
				patchingText = false;
			}
			lastSelectionStart = SelectionStart;
			base.OnSelectionChanged(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (keyData == (Keys.C | Keys.Control) || keyData == (Keys.X | Keys.Control)) {
				if (SelectionLength > 0) {
					Clipboard.SetData(DataFormats.Text, RemoveControlChars(base.Text.Substring(SelectionStart, SelectionLength)));
					if (keyData == (Keys.X | Keys.Control)) {
						base.Text = base.Text.Remove(SelectionStart, SelectionLength);
					}
				}
				// Ctrl+C and Ctrl+X are always consumed, even with nothing selected. The clipboard
				// gets the selection with the markers removed.
				return true;
			} else {
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
	}
}
