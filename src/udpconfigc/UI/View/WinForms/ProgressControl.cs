/*
 * Shows a caption beside a marquee progress bar, laid out in a one-row auto-sized table; Message
 * reads and writes the caption, and the whole control grows or shrinks with its text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    /// <summary>
    /// A message beside a running marquee bar, shown while a page is busy.
    /// </summary>
    public class ProgressControl : UserControl {
        private TableLayoutPanel tableLayoutPanel;
        private Label labelMessage;
        private ProgressBar progressBar;

        public ProgressControl() {
            this.InitializeComponent();
        }

        public string Message {
            get {
                return this.labelMessage.Text;
            }
            set {
                this.labelMessage.Text = value;
            }
        }

        private void InitializeComponent() {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.labelMessage = new Label();
            this.progressBar = new ProgressBar();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.labelMessage, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.progressBar, 1, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new Padding(6);
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Anchor = AnchorStyles.Left;
            this.labelMessage.Name = "labelMessage";
            // 
            // progressBar
            // 
            this.progressBar.MarqueeAnimationSpeed = 50;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(100, 16);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            // 
            // ProgressControl
            // 
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ProgressControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
