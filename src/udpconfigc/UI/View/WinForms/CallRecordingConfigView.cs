/*
 * Provides a user control with three stacked buttons that launch the recording service
 * configuration tool, launch the call browser and download the client installer. Clicks go to the
 * presenter, and the view interface lets the presenter enable the first two buttons and show or
 * hide the third.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View.WinForms {
	/// <summary>
	/// The intermediate base class fixes the presenter type to ICallRecordingConfigPresenter.
	/// </summary>
	public class CallRecordingConfigView : CallRecordingConfigViewPresenter, ICallRecordingConfigView, ILocalizableComponent
	{
		private L.AutoUpdater localizationUpdater;

        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel;
        private Button buttonDownloadClientInstaller;
        private Button buttonLaunchCallBrowser;
        private Button buttonLaunchConfigTool;

		public CallRecordingConfigView()
		{
			InitializeComponent();

            // Created after InitializeComponent, so the buttons exist before anything localizes
            // them.
            localizationUpdater = new L.AutoUpdater(this);
		}

        /// <summary>
        /// Button texts are set first and the presenter is told afterwards; the null check lets
        /// this run before a presenter is attached.
        /// </summary>
        public void LocalizeComponent() 
        {
            this.buttonLaunchConfigTool.Text = L.sOf("Launch Recording Service Configuration Tool");
            this.buttonLaunchCallBrowser.Text = L.sOf("Launch Call Browser");
            this.buttonDownloadClientInstaller.Text = L.sOf("Download Client Programs Installer");

            if (Presenter != null)
            {
                // notify presenter in case it gets localized texts
                Presenter.LocalizationChanged();
            }
        }

        #region ICallRecordingConfigView Members

        public bool LaunchConfigToolEnabled 
        { 
            get
            {
                return buttonLaunchConfigTool.Enabled;
            }
            set
            {
                buttonLaunchConfigTool.Enabled = value;
            }
        }

        public bool LaunchCallBrowserEnabled
        {
            get
            {
                return buttonLaunchCallBrowser.Enabled;
            }
            set
            {
                buttonLaunchCallBrowser.Enabled = value;
            }
        }

        public bool DownloadClientInstallerVisible
        {
            get
            {
                return buttonDownloadClientInstaller.Visible;
            }
            set
            {
                buttonDownloadClientInstaller.Visible = value;
            }
        }

        #endregion

        /// <summary>
        /// The click handlers expect a presenter to be set.
        /// </summary>
        private void buttonLaunchConfigTool_Click(object sender, EventArgs e)
        {
            Presenter.LaunchConfigToolClicked();
        }

        private void buttonLaunchCallBrowser_Click(object sender, EventArgs e)
        {
            Presenter.LaunchCallBrowserClicked();
        }

        private void buttonDownloadClientInstaller_Click(object sender, EventArgs e)
        {
            Presenter.DownloadClientInstallerClicked();
        }	

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The outer columns and the first and last rows take 50 percent each while the middle ones
        /// size to content, so the buttons in rows 1 to 3 of the middle column stay centered.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.buttonDownloadClientInstaller = new Button();
            this.buttonLaunchCallBrowser = new Button();
            this.buttonLaunchConfigTool = new Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.buttonDownloadClientInstaller, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.buttonLaunchCallBrowser, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.buttonLaunchConfigTool, 1, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Size = new Size(239, 99);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // buttonDownloadClientInstaller
            // 
            this.buttonDownloadClientInstaller.AutoSize = true;
            this.buttonDownloadClientInstaller.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonDownloadClientInstaller.Dock = DockStyle.Fill;
            this.buttonDownloadClientInstaller.Location = new Point(3, 69);
            this.buttonDownloadClientInstaller.MinimumSize = new Size(90, 27);
            this.buttonDownloadClientInstaller.Name = "buttonDownloadClientInstaller";
            this.buttonDownloadClientInstaller.Size = new Size(233, 27);
            this.buttonDownloadClientInstaller.TabIndex = 2;
            this.buttonDownloadClientInstaller.Text = "Download Client Installer";
            this.buttonDownloadClientInstaller.UseVisualStyleBackColor = true;
            this.buttonDownloadClientInstaller.Click += new EventHandler(this.buttonDownloadClientInstaller_Click);
            // 
            // buttonLaunchCallBrowser
            // 
            this.buttonLaunchCallBrowser.AutoSize = true;
            this.buttonLaunchCallBrowser.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonLaunchCallBrowser.Dock = DockStyle.Fill;
            this.buttonLaunchCallBrowser.Location = new Point(3, 36);
            this.buttonLaunchCallBrowser.MinimumSize = new Size(90, 27);
            this.buttonLaunchCallBrowser.Name = "buttonLaunchCallBrowser";
            this.buttonLaunchCallBrowser.Size = new Size(233, 27);
            this.buttonLaunchCallBrowser.TabIndex = 1;
            this.buttonLaunchCallBrowser.Text = "Launch Call Browser";
            this.buttonLaunchCallBrowser.UseVisualStyleBackColor = true;
            this.buttonLaunchCallBrowser.Click += new EventHandler(this.buttonLaunchCallBrowser_Click);
            // 
            // buttonLaunchConfigTool
            // 
            this.buttonLaunchConfigTool.AutoSize = true;
            this.buttonLaunchConfigTool.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonLaunchConfigTool.Dock = DockStyle.Fill;
            this.buttonLaunchConfigTool.Location = new Point(3, 3);
            this.buttonLaunchConfigTool.MinimumSize = new Size(90, 27);
            this.buttonLaunchConfigTool.Name = "buttonLaunchConfigTool";
            this.buttonLaunchConfigTool.Size = new Size(233, 27);
            this.buttonLaunchConfigTool.TabIndex = 0;
            this.buttonLaunchConfigTool.Text = "Launch Recording Service Configuration Tool";
            this.buttonLaunchConfigTool.UseVisualStyleBackColor = true;
            this.buttonLaunchConfigTool.Click += new EventHandler(this.buttonLaunchConfigTool_Click);
            // 
            // CallRecordingConfigView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "CallRecordingConfigView";
            this.Size = new Size(239, 99);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
	}

    public class CallRecordingConfigViewPresenter : ConfigView<ICallRecordingConfigPresenter>
    {
        public CallRecordingConfigViewPresenter()
        {
        }
    }
}
