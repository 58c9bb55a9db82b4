namespace com.priroza.udpconfigc.UI.View.WinForms
{
	partial class MainView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.deviceTreeView = new com.priroza.udpconfigc.UI.View.WinForms.DeviceTreeView();
			this.tableLayoutPanelConfig = new System.Windows.Forms.TableLayoutPanel();
			this.labelConfigTitle = new System.Windows.Forms.Label();
			this.panelConfig = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.tableLayoutPanelConfig.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.deviceTreeView);
			this.splitContainer.Panel1MinSize = 50;
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.tableLayoutPanelConfig);
			this.splitContainer.Size = new System.Drawing.Size(400, 300);
			this.splitContainer.SplitterDistance = 185;
			this.splitContainer.TabIndex = 1;
			this.splitContainer.SplitterMoving += new System.Windows.Forms.SplitterCancelEventHandler(this.splitContainer_SplitterMoving);
			this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer_SplitterMoved);
			// 
			// deviceTreeView
			// 
			this.deviceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.deviceTreeView.Location = new System.Drawing.Point(0, 0);
			this.deviceTreeView.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.deviceTreeView.Name = "deviceTreeView";
			this.deviceTreeView.Padding = new System.Windows.Forms.Padding(6, 6, 0, 6);
			this.deviceTreeView.Presenter = null;
			this.deviceTreeView.SelectedTreeItem = null;
			this.deviceTreeView.Size = new System.Drawing.Size(185, 300);
			this.deviceTreeView.TabIndex = 0;
			// 
			// tableLayoutPanelConfig
			// 
			this.tableLayoutPanelConfig.AutoSize = true;
			this.tableLayoutPanelConfig.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelConfig.ColumnCount = 1;
			this.tableLayoutPanelConfig.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelConfig.Controls.Add(this.labelConfigTitle, 0, 0);
			this.tableLayoutPanelConfig.Controls.Add(this.panelConfig, 0, 1);
			this.tableLayoutPanelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelConfig.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanelConfig.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanelConfig.Name = "tableLayoutPanelConfig";
			this.tableLayoutPanelConfig.Padding = new System.Windows.Forms.Padding(0, 6, 6, 6);
			this.tableLayoutPanelConfig.RowCount = 2;
			this.tableLayoutPanelConfig.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelConfig.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelConfig.Size = new System.Drawing.Size(211, 300);
			this.tableLayoutPanelConfig.TabIndex = 1;
			this.tableLayoutPanelConfig.Layout += new System.Windows.Forms.LayoutEventHandler(tableLayoutPanelConfig_Layout);
			// 
			// labelConfigTitle
			// 
			this.labelConfigTitle.AutoSize = true;
			this.labelConfigTitle.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelConfigTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelConfigTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelConfigTitle.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelConfigTitle.Location = new System.Drawing.Point(3, 9);
			this.labelConfigTitle.Margin = new System.Windows.Forms.Padding(3);
			this.labelConfigTitle.Name = "labelConfigTitle";
			this.labelConfigTitle.Padding = new System.Windows.Forms.Padding(9);
			this.labelConfigTitle.Size = new System.Drawing.Size(199, 42);
			this.labelConfigTitle.TabIndex = 1;
			this.labelConfigTitle.Text = "Appliance Finder";
			this.labelConfigTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panelConfig
			// 
			this.panelConfig.AutoSize = true;
			this.panelConfig.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelConfig.Location = new System.Drawing.Point(0, 54);
			this.panelConfig.Margin = new System.Windows.Forms.Padding(0);
			this.panelConfig.Name = "panelConfig";
			this.panelConfig.Size = new System.Drawing.Size(205, 240);
			this.panelConfig.TabIndex = 2;
			// 
			// MainView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.splitContainer);
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "MainView";
			this.Size = new System.Drawing.Size(400, 300);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.MainView_Layout);
			this.Resize += new System.EventHandler(this.MainView_Resize);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.tableLayoutPanelConfig.ResumeLayout(false);
			this.tableLayoutPanelConfig.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private DeviceTreeView deviceTreeView;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelConfig;
		private System.Windows.Forms.Label labelConfigTitle;
		private System.Windows.Forms.Panel panelConfig;

	}
}
