/*
 * The main window: MainView fills the client area under a menu strip whose one item opens L's
 * translation tool. The window title and the menu text are set in LocalizeComponent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    /// <summary>
    /// The main window: the main view under a menu that opens the translation tool.
    /// </summary>
    public class MainForm : Form, ILocalizableComponent
    {
        private L.AutoUpdater localizationUpdater;
        private MenuStrip menuStrip;
        private ToolStripMenuItem toolStripMenuItemTranslationTool;
        private MainView mainView;

        public MainForm()
        {
            InitializeComponent();
            // Created after InitializeComponent, so the menu item LocalizeComponent writes already
            // exists.
            localizationUpdater = new L.AutoUpdater(this);
        }

        public MainView MainView
        {
            get { return this.mainView; }
        }

        public void LocalizeComponent()
        {
            this.Text = L.sOf("Appliance Finder");
            this.toolStripMenuItemTranslationTool.Text = L.sOf("Translation Tool");
        }

        private void toolStripMenuItemTranslationTool_Click(object sender, EventArgs e)
        {
            L.ShowTranslationTool();
        }

        /// <summary>
        /// mainView is added before menuStrip, so the fill-docked view takes only the space the
        /// menu leaves.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.toolStripMenuItemTranslationTool = new ToolStripMenuItem();
            this.mainView = new MainView();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemTranslationTool });
            this.menuStrip.Name = "menuStrip";
            // 
            // toolStripMenuItemTranslationTool
            // 
            this.toolStripMenuItemTranslationTool.Name = "toolStripMenuItemTranslationTool";
            this.toolStripMenuItemTranslationTool.Click += new EventHandler(this.toolStripMenuItemTranslationTool_Click);
            // 
            // mainView
            // 
            this.mainView.Dock = DockStyle.Fill;
            this.mainView.Name = "mainView";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(720, 460);
            this.Controls.Add(this.mainView);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
