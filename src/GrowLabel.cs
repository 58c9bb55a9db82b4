using System;
using System.Windows.Forms;
using System.Drawing;

namespace com.priroza {
	/// <summary>
	/// Label whose height follows its word-wrapped text at the current width; AutoSize is off so
	/// height is set here instead.
	/// </summary>
	public class GrowLabel : Label {
		public GrowLabel() {
			AutoSize = false;
		}

		private void resizeLabel() {
			needsRecompute = true;
			try {
				// Measured at the label's own width, the one it paints at; a width of 0 falls back
				// to the parent's. The empty catch leaves the height unchanged when measuring fails.
				Height = GetPreferredSize(new Size(Width, 0)).Height;
			} catch {
			}
		}

		Size lastProposedSize, lastParentClientSize, lastPreferredSize;
		bool needsRecompute = true;

		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) {
			try {
				Size parentClientSize = new Size();
				if (Parent != null) {
					parentClientSize = Parent.ClientSize;
				}
				// Measurement is cached and redone only when the proposed size, the parent's
				// client size or the content changed.
				if (needsRecompute || lastProposedSize != proposedSize || lastParentClientSize != parentClientSize) {
					needsRecompute = false;
					lastProposedSize = proposedSize;
					lastParentClientSize = parentClientSize;
					// A zero proposed width means no constraint, so the parent's client width is
					// used for wrapping.
					if (proposedSize.Width == 0 && Parent != null) {
						proposedSize = parentClientSize;
					}
					lastPreferredSize = new Size(proposedSize.Width, int.MaxValue);
					lastPreferredSize = TextRenderer.MeasureText(Text, Font, lastPreferredSize, TextFormatFlags.WordBreak);
					// Width 0 leaves the layout free to choose the width; only the measured height
					// matters.
					lastPreferredSize.Width = 0;
				}
				return lastPreferredSize;
			} catch {
				return proposedSize;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, 0, Width, Height), ForeColor, TextFormatFlags.WordBreak);
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			resizeLabel();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			resizeLabel();
		}

		int lastWidth = -1;

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// Only a new width changes the wrapping; resizing on a height set by the layout would
			// fight the layout without end.
			if (Width != lastWidth) {
				lastWidth = Width;
				resizeLabel();
			}
		}
	}
}
