/*
 * Shows an IPv4 address, netmask and gateway, each as a labelled IPAddressControl in a two-column
 * table, with label texts set in LocalizeComponent. The three properties read and write the fields
 * directly; writes go through SetValue. Each field's TextChanged goes to one handler, which raises
 * ValueChanged unless SetValue is writing at that moment.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    /// <summary>
    /// IPv4 address, netmask and gateway, each in its own address field. ValueChanged is raised
    /// when the user edits a field, not when a value is set through the properties.
    /// </summary>
    public class IpV4ConfigControl : UserControl, ILocalizableComponent
    {
        private L.AutoUpdater localizationUpdater;
        /// <summary>
        /// True only while SetValue is assigning a field; the TextChanged handler checks it.
        /// </summary>
        private bool settingValue = false;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelAddress;
        private Label labelNetmask;
        private Label labelGateway;
        private IPAddressControl ipAddressControlAddress;
        private IPAddressControl ipAddressControlNetmask;
        private IPAddressControl ipAddressControlGateway;

        public event EventHandler ValueChanged;

        public IpV4ConfigControl()
        {
            InitializeComponent();
            // The updater is created after InitializeComponent, so the labels that
            // LocalizeComponent writes already exist.
            localizationUpdater = new L.AutoUpdater(this);
        }

        public void LocalizeComponent()
        {
            this.labelAddress.Text = L.sOf("IP Address");
            this.labelNetmask.Text = L.sOf("Netmask");
            this.labelGateway.Text = L.sOf("Gateway");
        }

        public IPAddress Address
        {
            get { return this.ipAddressControlAddress.IPAddress; }
            set { SetValue(this.ipAddressControlAddress, value); }
        }

        public IPAddress Netmask
        {
            get { return this.ipAddressControlNetmask.IPAddress; }
            set { SetValue(this.ipAddressControlNetmask, value); }
        }

        public IPAddress Gateway
        {
            get { return this.ipAddressControlGateway.IPAddress; }
            set { SetValue(this.ipAddressControlGateway, value); }
        }

        private void SetValue(IPAddressControl control, IPAddress value)
        {
            settingValue = true;
            control.IPAddress = value;
            // Only TextChanged raised during the assignment itself is held back; one raised later
            // is passed on.
            settingValue = false;
        }

        private void ipAddressControl_TextChanged(object sender, EventArgs e)
        {
            // All three fields share this handler, and the event does not say which field changed.
            if (!settingValue && ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.labelAddress = new Label();
            this.labelNetmask = new Label();
            this.labelGateway = new Label();
            this.ipAddressControlAddress = new IPAddressControl();
            this.ipAddressControlNetmask = new IPAddressControl();
            this.ipAddressControlGateway = new IPAddressControl();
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
            this.tableLayoutPanel.Controls.Add(this.labelAddress, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.ipAddressControlAddress, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labelNetmask, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.ipAddressControlNetmask, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelGateway, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.ipAddressControlGateway, 1, 2);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            // 
            // labels
            // 
            this.labelAddress.Anchor = AnchorStyles.Left;
            this.labelAddress.AutoSize = true;
            this.labelAddress.Name = "labelAddress";
            this.labelNetmask.Anchor = AnchorStyles.Left;
            this.labelNetmask.AutoSize = true;
            this.labelNetmask.Name = "labelNetmask";
            this.labelGateway.Anchor = AnchorStyles.Left;
            this.labelGateway.AutoSize = true;
            this.labelGateway.Name = "labelGateway";
            // 
            // address fields
            // 
            this.ipAddressControlAddress.Name = "ipAddressControlAddress";
            this.ipAddressControlAddress.TextChanged += new EventHandler(this.ipAddressControl_TextChanged);
            this.ipAddressControlNetmask.Name = "ipAddressControlNetmask";
            this.ipAddressControlNetmask.TextChanged += new EventHandler(this.ipAddressControl_TextChanged);
            this.ipAddressControlGateway.Name = "ipAddressControlGateway";
            this.ipAddressControlGateway.TextChanged += new EventHandler(this.ipAddressControl_TextChanged);
            // 
            // IpV4ConfigControl
            // 
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "IpV4ConfigControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
