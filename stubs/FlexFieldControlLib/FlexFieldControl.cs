// Stand-in for the third-party FlexFieldControl (FlexFieldControlLib), which NuGet does not serve.
// It provides only the members this program calls, as a small numeric multi-field text box.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FlexFieldControlLib
{
    /// <summary>
    /// Row of numeric TextBox fields with separator texts before, between and after them
    /// (drawn as text). Editing any field raises TextChanged.
    /// </summary>
    public class FlexFieldControl : UserControl
    {
        private readonly List<TextBox> fields = new List<TextBox>();
        private readonly List<string> separators = new List<string>();
        private readonly List<Keys> cedeFocusKeys = new List<Keys>();
        private int rangeMin = 0;
        private int rangeMax = 255;
        private bool allowInternalTab;
        private bool autoHeight = true;
        private bool readOnly;
        private int suppressTextChanged;

        public FlexFieldControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = SystemColors.Window;
            FieldCount = 3;
        }

        /// <summary>Number of fields; setting it rebuilds the fields and resets the separators to "." between them.</summary>
        [DefaultValue(3)]
        public int FieldCount
        {
            get { return fields.Count; }
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException("value");
                foreach (TextBox old in fields)
                {
                    Controls.Remove(old);
                    old.Dispose();
                }
                fields.Clear();
                separators.Clear();
                separators.Add(string.Empty);
                for (int i = 0; i < value; i++)
                {
                    TextBox field = new TextBox();
                    field.BorderStyle = BorderStyle.None;
                    field.TextAlign = HorizontalAlignment.Center;
                    field.BackColor = BackColor;
                    field.ReadOnly = readOnly;
                    field.TabIndex = i;
                    // Only the first field is a tab stop unless Tab may move between the fields.
                    field.TabStop = allowInternalTab || i == 0;
                    field.KeyDown += Field_KeyDown;
                    field.KeyPress += Field_KeyPress;
                    field.TextChanged += Field_TextChanged;
                    fields.Add(field);
                    Controls.Add(field);
                    separators.Add(i == value - 1 ? string.Empty : ".");
                }
                SetRange(rangeMin, rangeMax);
            }
        }

        /// <summary>When true, Tab moves between the fields; otherwise Tab leaves the control.</summary>
        [DefaultValue(false)]
        public bool AllowInternalTab
        {
            get { return allowInternalTab; }
            set
            {
                allowInternalTab = value;
                for (int i = 0; i < fields.Count; i++)
                    fields[i].TabStop = value || i == 0;
            }
        }

        /// <summary>When true, the height follows the font.</summary>
        [DefaultValue(true)]
        public bool AutoHeight
        {
            get { return autoHeight; }
            set { autoHeight = value; UpdateSize(); }
        }

        /// <summary>The border; setting it updates the minimum size, which includes the border.</summary>
        [DefaultValue(BorderStyle.None)]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; UpdateSize(); }
        }

        /// <summary>Makes all fields read-only.</summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                foreach (TextBox field in fields)
                    field.ReadOnly = value;
            }
        }

        /// <summary>All separators and fields joined in order; setting splits at the separators.</summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                // With every field empty there is no text, not just the separators.
                if (fields.TrueForAll(field => field.Text.Length == 0))
                    return string.Empty;
                StringBuilder text = new StringBuilder(separators.Count > 0 ? separators[0] : string.Empty);
                for (int i = 0; i < fields.Count; i++)
                    text.Append(fields[i].Text).Append(separators[i + 1]);
                return text.ToString();
            }
            set
            {
                string text = value ?? string.Empty;
                int pos = 0;
                suppressTextChanged++;
                for (int i = 0; i < fields.Count; i++)
                {
                    string before = separators[i], after = separators[i + 1];
                    if (before.Length > 0 && string.CompareOrdinal(text, pos, before, 0, before.Length) == 0)
                        pos += before.Length;
                    // A field ends at the next separator, or after its digits if that is missing.
                    int end = after.Length > 0 ? text.IndexOf(after, pos, StringComparison.Ordinal) : -1;
                    if (end < 0)
                    {
                        end = pos;
                        while (end < text.Length && char.IsDigit(text[end]))
                            end++;
                    }
                    fields[i].Text = text.Substring(pos, end - pos);
                    pos = end;
                }
                suppressTextChanged--;
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>Sets all separator texts.</summary>
        public void SetSeparatorText(string text)
        {
            for (int i = 0; i < separators.Count; i++)
                separators[i] = text ?? string.Empty;
            UpdateSize();
        }

        /// <summary>Sets one separator text; index 0 is before the first field, FieldCount after the last.</summary>
        public void SetSeparatorText(int index, string text)
        {
            separators[index] = text ?? string.Empty;
            UpdateSize();
        }

        /// <summary>Sets the range of all fields; MaxLength follows the digits of max.</summary>
        public void SetRange(int min, int max)
        {
            if (min < 0 || max < min)
                throw new ArgumentOutOfRangeException("max");
            rangeMin = min;
            rangeMax = max;
            foreach (TextBox field in fields)
                field.MaxLength = max.ToString(CultureInfo.InvariantCulture).Length;
            UpdateSize();
        }

        /// <summary>Pressing this key in a field moves the focus to the next field.</summary>
        public void AddCedeFocusKey(KeyEventArgs e)
        {
            if (!cedeFocusKeys.Contains(e.KeyData))
                cedeFocusKeys.Add(e.KeyData);
        }

        /// <summary>The field's number, or the range minimum when the field is empty.</summary>
        public int GetValue(int fieldIndex)
        {
            long value = Parse(fields[fieldIndex].Text);
            return value < 0 ? rangeMin : (int)Math.Max(rangeMin, Math.Min(rangeMax, value));
        }

        public void SetFieldText(int fieldIndex, string text)
        {
            fields[fieldIndex].Text = text ?? string.Empty;
        }

        /// <summary>Empties all fields.</summary>
        public void Clear()
        {
            Text = string.Empty;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int x = 1;
            for (int i = 0; i < fields.Count; i++)
            {
                x += Measure(separators[i]);
                fields[i].SetBounds(x, (ClientSize.Height - fields[i].PreferredHeight) / 2, FieldWidth, fields[i].PreferredHeight);
                x += FieldWidth;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            for (int i = 0; i < separators.Count; i++)
            {
                // Separator i sits just before field i; the last one just after the last field.
                int x = i < fields.Count ? fields[i].Left - Measure(separators[i]) : fields[i - 1].Right;
                Rectangle bounds = new Rectangle(x, 0, Measure(separators[i]), ClientSize.Height);
                TextRenderer.DrawText(e.Graphics, separators[i], Font, bounds, color, flags);
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateSize();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (TextBox field in fields)
                field.BackColor = BackColor;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateSize();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Without internal tabbing, Tab leaves the control from its first or last field.
            if (!allowInternalTab && (keyData & ~Keys.Shift) == Keys.Tab)
                fields[(keyData & Keys.Shift) == 0 ? fields.Count - 1 : 0].Focus();
            return base.ProcessDialogKey(keyData);
        }

        private int FieldWidth
        {
            get { return Measure(new string('0', fields[0].MaxLength)) + 6; }
        }

        private int Measure(string text)
        {
            return text.Length == 0 ? 0 : TextRenderer.MeasureText(text, Font, Size.Empty, TextFormatFlags.NoPadding).Width;
        }

        private Size ComputeMinimumSize()
        {
            int width = 2 + fields.Count * FieldWidth;
            foreach (string separator in separators)
                width += Measure(separator);
            Size border = Size - ClientSize;
            return new Size(width + border.Width, fields[0].PreferredHeight + 3 + border.Height);
        }

        private void UpdateSize()
        {
            if (fields.Count == 0)
                return;
            MinimumSize = ComputeMinimumSize();
            if (autoHeight)
                Height = MinimumSize.Height;
            PerformLayout();
        }

        /// <summary>The number in a field's text, or -1 when it holds none.</summary>
        private static long Parse(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        private void Field_KeyDown(object sender, KeyEventArgs e)
        {
            if (!cedeFocusKeys.Contains(e.KeyData))
                return;
            int next = fields.IndexOf((TextBox)sender) + 1;
            if (next < fields.Count)
            {
                fields[next].Focus();
                fields[next].SelectAll();
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void Field_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox field = (TextBox)sender;
            if (char.IsControl(e.KeyChar) || field.ReadOnly)
                return;
            string text = field.Text.Remove(field.SelectionStart, field.SelectionLength).Insert(field.SelectionStart, e.KeyChar.ToString());
            // Only digits are accepted, and no keystroke may take the value above the maximum.
            if (e.KeyChar < '0' || e.KeyChar > '9' || text.Length > field.MaxLength || Parse(text) > rangeMax)
                e.Handled = true;
        }

        private void Field_TextChanged(object sender, EventArgs e)
        {
            TextBox field = (TextBox)sender;
            // Pasted or programmatic text is cut down to digits, MaxLength and the maximum.
            string clean = Regex.Replace(field.Text, "[^0-9]", string.Empty);
            if (clean.Length > field.MaxLength)
                clean = clean.Substring(0, field.MaxLength);
            if (Parse(clean) > rangeMax)
                clean = rangeMax.ToString(CultureInfo.InvariantCulture);
            if (clean != field.Text)
            {
                field.Text = clean;
                field.SelectionStart = clean.Length;
                return;
            }
            if (suppressTextChanged == 0)
                OnTextChanged(EventArgs.Empty);
        }
    }
}
