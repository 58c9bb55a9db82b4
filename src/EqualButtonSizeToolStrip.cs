/*
 * Keeps image-and-text buttons on a tool strip readable side by side. Each space in their labels
 * becomes a line break, and every label is padded with trailing newlines to the same line count.
 * All such buttons are then given the largest button's width and height. Adding or removing an
 * item, or changing its text, reruns these steps; the changingTexts counter keeps the strip's own
 * text writes from triggering them again.
 */
using System;
using System.Windows.Forms;

namespace com.priroza {
	public class EqualButtonSizeToolStrip : ToolStrip {
		public EqualButtonSizeToolStrip() {
			textChangedEventHandler = new EventHandler(Item_TextChanged);
			AutoWrapText = true;
			EqualButtonSize = true;
		}

		private EventHandler textChangedEventHandler;
		/// <summary>
		/// Above zero while this class sets an item's Text, so Item_TextChanged ignores those
		/// writes instead of recursing.
		/// </summary>
		private int changingTexts;

		public bool AutoWrapText { get; set; }
		public bool EqualButtonSize { get; set; }

		protected override void OnItemAdded(ToolStripItemEventArgs e) {
			base.OnItemAdded(e);

			if (AutoWrapText || EqualButtonSize) {
				// The handler is attached to every item, but Item_TextChanged only acts on buttons
				// that pass isButton.
				e.Item.TextChanged += textChangedEventHandler;
				if (AutoWrapText) {
					wrapItemText(e.Item);
					alignTexts();
				}
				if (EqualButtonSize) {
					equalizeButtonWidths();
				}
			}
		}

		protected override void OnItemRemoved(ToolStripItemEventArgs e) {
			base.OnItemRemoved(e);

			if (AutoWrapText || EqualButtonSize) {
				e.Item.TextChanged -= textChangedEventHandler;
				if (AutoWrapText) {
					alignTexts();
				}
				if (EqualButtonSize) {
					equalizeButtonWidths();
				}
			}
		}

		private bool isButton(ToolStripItem item) {
			// Only ToolStripButtons showing both image and text are wrapped, padded and resized;
			// every other item is left as it is.
			return item is ToolStripButton && item.DisplayStyle == ToolStripItemDisplayStyle.ImageAndText;
		}

		private void Item_TextChanged(object sender, EventArgs e) {
			if (changingTexts == 0) {
				if (AutoWrapText || EqualButtonSize) {
					ToolStripItem sendingItem = sender as ToolStripItem;
					if (isButton(sendingItem)) {
						if (AutoWrapText) {
							wrapItemText(sendingItem);
							alignTexts();
						}
						if (EqualButtonSize) {
							equalizeButtonWidths();
						}
					}
				}
			}
		}

		private void wrapItemText(ToolStripItem item) {
			if (isButton(item) && !string.IsNullOrEmpty(item.Text)) {
				// For example, " Open file " becomes "Open\nfile".
				string wrappedText = item.Text.Trim().Replace(' ', '\n');
				if (wrappedText != item.Text) {
					changingTexts++;
					item.Text = wrappedText;
					changingTexts--;
				}
			}
		}

		private void equalizeButtonWidths() {
			int maxWidth = 0;
			int maxHeight = 0;
			// Painting is held off so the strip is not drawn at the intermediate sizes.
			RedrawControl.SuspendRedraw(this);
			// recalculate from the automatic size for each button
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					item.AutoSize = true;
				}
			}
			// find maximum width and height
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					if (item.Width > maxWidth) maxWidth = item.Width;
					if (item.Height > maxHeight) maxHeight = item.Height;
				}
			}
			// lock all sizes
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					item.AutoSize = false;
				}
			}
			// apply new equal size to all buttons
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					item.Width = maxWidth;
					item.Height = maxHeight;
				}
			}
			RedrawControl.ResumeRedraw(this);
		}

		private void alignTexts() {
			int numberOfLines = countNumberOfTextLines();
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					alignItemText(item, numberOfLines);
				}
			}
		}

		private void alignItemText(ToolStripItem item, int lines) {
			if (!string.IsNullOrEmpty(item.Text)) {
				// Trailing newlines are trimmed and then added back up to the shared count. If the
				// tallest label is "Open\nfile\nnow" (2 newlines), "Save" becomes "Save\n\n".
				string text = item.Text.Trim(new char[] { '\n' });
				// complete to line count
				for (int i = countNumberOfLines(text); i < lines; i++) {
					text += "\n";
				}
				// replace
				if (text != item.Text) {
					changingTexts++;
					item.Text = text;
					changingTexts--;
				}
			}
		}

		private int countNumberOfTextLines() {
			int maxLines = 0;
			foreach (ToolStripItem item in Items) {
				if (isButton(item)) {
					// Counts newline characters, so a single-line label counts as 0 lines. Mono leaves a new
					// item's text null.
					int lines = countNumberOfLines((item.Text ?? string.Empty).Trim(new char[] { '\n' }));
					if (lines > maxLines) {
						maxLines = lines;
					}
				}
			}
			return maxLines;
		}

		private int countNumberOfLines(string text) {
			int lines = 0;
			foreach (char c in text) {
				if (c == '\n') {
					lines++;
				}
			}
			return lines;
		}
	}
}
