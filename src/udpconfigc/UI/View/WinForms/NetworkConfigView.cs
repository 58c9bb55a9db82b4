/*
 * A WinForms panel that shows a device's current IPv4 address, netmask and gateway, a status
 * message and two buttons. Button clicks and IP edits go straight to the presenter, and the
 * presenter writes back through the address, enabled and Accessibility properties. The constructor
 * marks the change button as the unlock button and lists the launch button and both group boxes as
 * non-lockable; the Invalid setter changes those lists. LocalizeComponent re-translates the texts,
 * and NetworkConfigViewPresenter supplies the typed Presenter property.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View.WinForms {

    public class NetworkConfigView : NetworkConfigViewPresenter, INetworkConfigView, ILocalizableComponent {
        
        /// <summary>
        /// Held in a field so the updater created for this view stays referenced for as long as the
        /// view exists.
        /// </summary>
        private L.AutoUpdater localizationUpdater;
        private NetworkConfigAccessibility accessibility;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private GroupBox groupBoxIp;
        private IpV4ConfigControl eth0IpV4ConfigControl;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelButtons;
        private Button buttonLaunch;
        private Button buttonChange;
        private TableLayoutPanel tableLayoutPanelIPConfiguration;
        private GroupBox groupBoxStatus;
        private GrowLabel labelStatus;
        private TableLayoutPanel tableLayoutPanelStatus;

        public NetworkConfigView() : base() {
            this.InitializeComponent();
            this.localizationUpdater = new L.AutoUpdater(this);
            // The change button is the unlock button while the view is valid; the Invalid setter
            // clears it and then restores it.
            this.UnlockButton = this.buttonChange;
            // These three are placed in the base class's non-lockable list; the IP group's entry
            // is removed again whenever Invalid is set to true.
            this.NonLockableControls.Add(this.buttonLaunch);
            this.NonLockableControls.Add(this.groupBoxIp);
            this.NonLockableControls.Add(this.groupBoxStatus);
        }

        public void LocalizeComponent() {
            this.groupBoxIp.Text = L.sOf("Current IP Configuration");
            this.buttonLaunch.Text = L.sOf("Launch Browser for Permanent Configuration");
            this.buttonChange.Text = L.sOf("Temporary Change");

            // The presenter may not be assigned yet when localization first runs, so the notice is
            // skipped in that case.
            if (this.Presenter != null) {
                this.Presenter.LocalizationChanged();
            }

            // Assigning the property to itself re-runs the setter's switch, so the status label is
            // translated again for the state it already shows.
            this.Accessibility = this.Accessibility;
        }

        /// <summary>
        /// Setting true removes the IP group from the non-lockable list and clears the unlock
        /// button; setting false puts both back. Both lists are updated before base.Invalid is
        /// assigned, so the base setter runs with the new values.
        /// </summary>
        public override bool Invalid {
            get {
                return base.Invalid;
            }

            set {
                if (value) {
                    this.NonLockableControls.Remove(this.groupBoxIp);
                    this.UnlockButton = null;
                } else {
                    // The Contains check stops repeated false assignments from adding the IP group
                    // twice.
                    if (!this.NonLockableControls.Contains(this.groupBoxIp)) {
                        this.NonLockableControls.Add(this.groupBoxIp);
                    }
                    this.UnlockButton = this.buttonChange;
                }
                base.Invalid = value;
            }
        }

        /// <summary>
        /// The three address properties pass values straight to and from the IP control; this view
        /// does no checking of its own.
        /// </summary>
        public IPAddress Eth0IpV4Address {
            get {
                return this.eth0IpV4ConfigControl.Address;
            }

            set {
                this.eth0IpV4ConfigControl.Address = value;
            }
        }

        public IPAddress Eth0IpV4Netmask {
            get {
                return this.eth0IpV4ConfigControl.Netmask;
            }

            set {
                this.eth0IpV4ConfigControl.Netmask = value;
            }
        }

        public IPAddress Eth0IpV4Gateway {
            get {
                return this.eth0IpV4ConfigControl.Gateway;
            }

            set {
                this.eth0IpV4ConfigControl.Gateway = value;
            }
        }

        /// <summary>
        /// Starts out false, because the designer disables the change button until the presenter
        /// enables it.
        /// </summary>
        public bool ChangeEnabled {
            get {
                return this.buttonChange.Enabled;
            }

            set {
                this.buttonChange.Enabled = value;
            }
        }

        public bool LaunchBrowserEnabled {
            get {
                return this.buttonLaunch.Enabled;
            }

            set {
                this.buttonLaunch.Enabled = value;
            }
        }

        /// <summary>
        /// The value is always stored, and each listed state then sets the status text and color. A
        /// state not listed in the switch keeps its value but leaves the label as it was.
        /// </summary>
        public NetworkConfigAccessibility Accessibility {

            get {
                return this.accessibility;
            }

            set {
                this.accessibility = value;
                switch (value) {
                    case NetworkConfigAccessibility.Unknown:
                        this.labelStatus.ForeColor = SystemColors.WindowText;
                        this.labelStatus.Text = L.sOf("Checking...");
                        break;

                    case NetworkConfigAccessibility.ServicePortAvailable:
                        this.labelStatus.ForeColor = Color.Green;
                        this.labelStatus.Text = L.sOf("The device can be configured using a web browser.");
                        break;

                    case NetworkConfigAccessibility.HostNotDetected:
                        this.labelStatus.ForeColor = Color.DarkRed;
                        this.labelStatus.Text = L.sOf("The device was not detected by the scanner. Please, ckeck if the device is connected to your LAN and is powered on.");
                        break;

                    case NetworkConfigAccessibility.HostNotDetectedButReachable:
                        this.labelStatus.ForeColor = Color.DarkRed;
                        this.labelStatus.Text = L.sOf("The device was not detected by the scanner, but network packets can be routed to it. However, no web service is running on the device. Please, try rebooting the device. If that does not help, then contact the support.");
                        break;

                    case NetworkConfigAccessibility.HostNotDetectedButServicePortAvailable:
                        this.labelStatus.ForeColor = SystemColors.WindowText;
                        this.labelStatus.Text = L.sOf("The device was not detected by the scanner, but the device can be configured using a web browser.");
                        break;

                    case NetworkConfigAccessibility.HostNotReachable:
                        this.labelStatus.ForeColor = Color.DarkRed;
                        this.labelStatus.Text = L.sOf("The device was detected by the scanner, but no network packets are routed to it. Please, temporary change the device's IP configuration so that it suits your LAN settings.");
                        break;

                    case NetworkConfigAccessibility.ServicePortNotReachable:
                        this.labelStatus.ForeColor = Color.DarkRed;
                        this.labelStatus.Text = L.sOf("The device answers on network requests, but no web service is running on the device. Please, try rebooting the device. If that does not help, then contact the support.");
                        break;
                }
            }
        }

        /// <summary>
        /// The two click handlers only forward to the presenter; the view keeps no state of its own
        /// about them.
        /// </summary>
        private void buttonChange_Click(object sender, EventArgs e) {
            this.Presenter.ChangeClicked();
        }

        private void buttonLaunch_Click(object sender, EventArgs e) {
            this.Presenter.LaunchBrowserClicked();
        }

        /// <summary>
        /// Wired to the IP control's ValueChanged event in InitializeComponent, so the presenter
        /// hears about every edit.
        /// </summary>
        private void eth0IpV4ConfigControl_ValueChanged(object sender, EventArgs e) {
            this.Presenter.IPConfigurationChanged();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The main table has three rows: the IP and status groups, a 100% filler row, and the
        /// button row. In the button row a 100% column pushes the launch button to the right edge.
        /// The starting addresses come from resources, and the English texts are defaults that
        /// LocalizeComponent replaces.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkConfigView));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxIp = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelIPConfiguration = new System.Windows.Forms.TableLayoutPanel();
            this.eth0IpV4ConfigControl = new IpV4ConfigControl();
            this.buttonChange = new System.Windows.Forms.Button();
            this.groupBoxStatus = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelStatus = new System.Windows.Forms.TableLayoutPanel();
            this.labelStatus = new GrowLabel();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.buttonLaunch = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.groupBoxIp.SuspendLayout();
            this.tableLayoutPanelIPConfiguration.SuspendLayout();
            this.groupBoxStatus.SuspendLayout();
            this.tableLayoutPanelStatus.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.groupBoxIp, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.groupBoxStatus, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(340, 156);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // groupBoxIp
            // 
            this.groupBoxIp.AutoSize = false;
            this.groupBoxIp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxIp.Controls.Add(this.tableLayoutPanelIPConfiguration);
            this.groupBoxIp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxIp.Location = new System.Drawing.Point(3, 3);
            this.groupBoxIp.Name = "groupBoxIp";
            this.groupBoxIp.Size = new System.Drawing.Size(334, 103);
            this.groupBoxIp.TabIndex = 0;
            this.groupBoxIp.TabStop = false;
            this.groupBoxIp.Text = "Current IP Configuration";
            // 
            // tableLayoutPanelIPConfiguration
            // 
            this.tableLayoutPanelIPConfiguration.AutoSize = true;
            this.tableLayoutPanelIPConfiguration.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelIPConfiguration.ColumnCount = 2;
            this.tableLayoutPanelIPConfiguration.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelIPConfiguration.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelIPConfiguration.Controls.Add(this.eth0IpV4ConfigControl, 0, 0);
            this.tableLayoutPanelIPConfiguration.Controls.Add(this.buttonChange, 1, 0);
            this.tableLayoutPanelIPConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelIPConfiguration.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelIPConfiguration.Name = "tableLayoutPanelIPConfiguration";
            this.tableLayoutPanelIPConfiguration.RowCount = 2;
            this.tableLayoutPanelIPConfiguration.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelIPConfiguration.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelIPConfiguration.Size = new System.Drawing.Size(328, 84);
            this.tableLayoutPanelIPConfiguration.TabIndex = 5;
            // 
            // eth0IpV4ConfigControl
            // 
            this.eth0IpV4ConfigControl.Address = ((System.Net.IPAddress)(resources.GetObject("eth0IpV4ConfigControl.Address")));
            this.eth0IpV4ConfigControl.AutoSize = true;
            this.eth0IpV4ConfigControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.eth0IpV4ConfigControl.Dock = System.Windows.Forms.DockStyle.Right;
            this.eth0IpV4ConfigControl.Gateway = ((System.Net.IPAddress)(resources.GetObject("eth0IpV4ConfigControl.Gateway")));
            this.eth0IpV4ConfigControl.Location = new System.Drawing.Point(3, 3);
            this.eth0IpV4ConfigControl.Name = "eth0IpV4ConfigControl";
            this.eth0IpV4ConfigControl.Netmask = ((System.Net.IPAddress)(resources.GetObject("eth0IpV4ConfigControl.Netmask")));
            this.tableLayoutPanelIPConfiguration.SetRowSpan(this.eth0IpV4ConfigControl, 2);
            this.eth0IpV4ConfigControl.Size = new System.Drawing.Size(209, 78);
            this.eth0IpV4ConfigControl.TabIndex = 0;
            this.eth0IpV4ConfigControl.ValueChanged += new System.EventHandler(this.eth0IpV4ConfigControl_ValueChanged);
            // 
            // buttonChange
            // 
            this.buttonChange.AutoSize = true;
            this.buttonChange.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonChange.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonChange.Enabled = false;
            this.buttonChange.Location = new System.Drawing.Point(218, 3);
            this.buttonChange.MinimumSize = new System.Drawing.Size(90, 27);
            this.buttonChange.Name = "buttonChange";
            this.buttonChange.Size = new System.Drawing.Size(107, 27);
            this.buttonChange.TabIndex = 4;
            this.buttonChange.Text = "Temporary Change";
            this.buttonChange.UseVisualStyleBackColor = true;
            this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
            // 
            // groupBoxStatus
            // 
            this.groupBoxStatus.AutoSize = true;
            this.groupBoxStatus.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxStatus.Controls.Add(this.tableLayoutPanelStatus);
            this.groupBoxStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxStatus.Location = new System.Drawing.Point(3, 112);
            this.groupBoxStatus.Name = "groupBoxStatus";
            this.groupBoxStatus.Size = new System.Drawing.Size(334, 41);
            this.groupBoxStatus.TabIndex = 1;
            this.groupBoxStatus.TabStop = false;
            this.groupBoxStatus.Text = "Status";
            // 
            // tableLayoutPanelStatus
            // 
            this.tableLayoutPanelStatus.AutoSize = true;
            this.tableLayoutPanelStatus.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelStatus.ColumnCount = 1;
            this.tableLayoutPanelStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelStatus.Controls.Add(this.labelStatus, 0, 0);
            this.tableLayoutPanelStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelStatus.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelStatus.Name = "tableLayoutPanelStatus";
            this.tableLayoutPanelStatus.RowCount = 1;
            this.tableLayoutPanelStatus.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelStatus.Size = new System.Drawing.Size(328, 22);
            this.tableLayoutPanelStatus.TabIndex = 1;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelStatus.Location = new System.Drawing.Point(3, 3);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(322, 13);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.Text = "Device is accessable in this LAN";
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(346, 210);
            this.tableLayoutPanelMain.TabIndex = 1;
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.AutoSize = true;
            this.tableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelButtons.ColumnCount = 4;
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.Controls.Add(this.buttonLaunch, 3, 0);
            this.tableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelButtons.Location = new System.Drawing.Point(3, 165);
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.Padding = new System.Windows.Forms.Padding(0, 9, 0, 0);
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelButtons.Size = new System.Drawing.Size(340, 42);
            this.tableLayoutPanelButtons.TabIndex = 1;
            // 
            // buttonLaunch
            // 
            this.buttonLaunch.AutoSize = true;
            this.buttonLaunch.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonLaunch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonLaunch.Location = new System.Drawing.Point(109, 12);
            this.buttonLaunch.MinimumSize = new System.Drawing.Size(90, 27);
            this.buttonLaunch.Name = "buttonLaunch";
            this.buttonLaunch.Size = new System.Drawing.Size(228, 27);
            this.buttonLaunch.TabIndex = 0;
            this.buttonLaunch.Text = "Launch Browser for Permanent Configuration";
            this.buttonLaunch.UseVisualStyleBackColor = true;
            this.buttonLaunch.Click += new System.EventHandler(this.buttonLaunch_Click);
            // 
            // NetworkConfigView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "NetworkConfigView";
            this.Size = new System.Drawing.Size(346, 210);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.groupBoxIp.ResumeLayout(false);
            this.groupBoxIp.PerformLayout();
            this.tableLayoutPanelIPConfiguration.ResumeLayout(false);
            this.tableLayoutPanelIPConfiguration.PerformLayout();
            this.groupBoxStatus.ResumeLayout(false);
            this.groupBoxStatus.PerformLayout();
            this.tableLayoutPanelStatus.ResumeLayout(false);
            this.tableLayoutPanelStatus.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }

    /// <summary>
    /// Gives NetworkConfigView its Presenter property, typed as INetworkConfigPresenter.
    /// </summary>
    public class NetworkConfigViewPresenter : ConfigView<INetworkConfigPresenter> {
        public NetworkConfigViewPresenter() : base() {
        }
    }

}
