/*
 * A user control for editing a list of DNS server addresses in an editable list view, with a
 * hidden IP address control serving as the in-place editor. Reading Servers parses the list's item
 * texts into an observable collection. Changes a caller makes to that collection rebuild the list
 * through servers_CollectionChanged. Label texts are localized through an auto-updater.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Net;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    public class DnsConfigControl : System.Windows.Forms.UserControl, ILocalizableComponent
    {
        #region Constructor

        public DnsConfigControl()
        {
            this.InitializeComponent();

            this.listViewServers.Columns.Clear();
            // The list gets a single column, whose width listViewServers_SizeChanged keeps matched
            // to the list's client width.
            this.listViewServers.Columns.Add(new ColumnHeader());
            this.listViewServers.EditControl = this.iacServer;
            this.listViewServers.MaxListEntries = 10;
            // The constructor runs after InitializeComponent, so this true replaces the designer's
            // false.
            this.listViewServers.ReselectAfterRemove = true;

            this.servers = new ObservableCollection<IPAddress>();
            this.servers.CollectionChanged += new NotifyCollectionChangedEventHandler(this.servers_CollectionChanged);

            this.localizationUpdater = new L.AutoUpdater(this);
        }

        #endregion // Constructor


        //==============================
        //== Implementation of ILocalizableComponent
        //------------------------------

        public void LocalizeComponent()
        {
            this.listViewServers.LabelItem.Text = L.sOf("Server IP Address");
            this.listViewServers.LabelTitle.Text = L.sOf("DNS Servers");
        }


        public ICollection<IPAddress> Servers
        {
            get
            {
                // Detached so that Clear and Add do not trigger the rebuild. Otherwise Clear would
                // empty the list view before the loop below reads its items, and Servers would
                // come back empty.
                this.servers.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.servers_CollectionChanged);
                try
                {
                    this.servers.Clear();
                    foreach (ListViewItem item in this.listViewServers.Items)
                    {
                        // Text that is not an IP address makes Parse throw, and the exception
                        // leaves the getter with the collection partly filled.
                        this.servers.Add(IPAddress.Parse(item.Text));
                    }
                }
                finally
                {
                    // Attached again even when an item does not parse.
                    this.servers.CollectionChanged += new NotifyCollectionChangedEventHandler(this.servers_CollectionChanged);
                }

                // The same collection instance is returned on every read, so a caller's Add or
                // Remove on it is mirrored into the list.
                return this.servers;
            }
        }

        /// <summary>
        /// Rebuilds the whole list on any change, whatever the change's action. For example, adding
        /// a third address clears the list and adds all three again.
        /// </summary>
        private void servers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.listViewServers.ClearItems();
            foreach (IPAddress address in this.servers)
            {
                this.listViewServers.AddItem(address.ToString());
            }
        }

        private void listViewServers_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            // An edit that ends cancelled removes the edited item from the list.
            if (e.Cancel)
            {
                this.listViewServers.RemoveItem(e.Item);
            }
        }

        private void listViewServers_SizeChanged(object sender, EventArgs e)
        {
            // Mono auto-scales the designer sizes at the end of InitializeComponent, before the
            // constructor has given the list its column.
            if (this.listViewServers.Columns.Count > 0)
            {
                // Makes the single column span the list's full client width.
                this.listViewServers.Columns[0].Width = this.listViewServers.ListViewClientSize.Width;
            }
        }

        private void listViewServers_SubItemClicked(object sender, SubItemEventArgs e)
        {
            ;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel = new System.Windows.Forms.Panel();
            iacServer = new com.priroza.udpconfigc.UI.View.WinForms.IPAddressControl();
            listViewServers = new com.priroza.udpconfigc.UI.View.WinForms.EditableListView();

            this.tableLayoutPanel.SuspendLayout();
            this.panel.SuspendLayout();
            this.SuspendLayout();

            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.panel, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 231F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(230, 164);
            this.tableLayoutPanel.TabIndex = 2;

            // 
            // panel
            // 
            this.panel.AutoSize = true;
            this.panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.SetColumnSpan(this.panel, 2);
            this.panel.Controls.Add(this.iacServer);
            this.panel.Controls.Add(this.listViewServers);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(3, 3);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(224, 158);
            this.panel.TabIndex = 4;

            // 
            // iacServer
            // 
            this.iacServer.AllowInternalTab = false;
            this.iacServer.AutoHeight = true;
            this.iacServer.BackColor = System.Drawing.SystemColors.Window;
            this.iacServer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.iacServer.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.iacServer.Location = new System.Drawing.Point(18, 68);
            this.iacServer.Name = "iacServer";
            this.iacServer.ReadOnly = false;
            this.iacServer.Size = new System.Drawing.Size(87, 20);
            this.iacServer.TabIndex = 1;
            this.iacServer.Text = "...";
            this.iacServer.Visible = false;

            // 
            // listViewServers
            // 
            this.listViewServers.AutoSize = true;
            this.listViewServers.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.listViewServers.Dock = System.Windows.Forms.DockStyle.Fill;

            this.listViewServers.ButtonAdd.AutoSize = true;
            this.listViewServers.ButtonAdd.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.listViewServers.ButtonAdd.Location = new System.Drawing.Point(0, 0);
            this.listViewServers.ButtonAdd.Margin = new System.Windows.Forms.Padding(0);
            this.listViewServers.ButtonAdd.MinimumSize = new System.Drawing.Size(27, 27);
            this.listViewServers.ButtonAdd.Name = "buttonAdd";
            this.listViewServers.ButtonAdd.Size = new System.Drawing.Size(27, 27);
            this.listViewServers.ButtonAdd.TabIndex = 0;
            this.listViewServers.ButtonAdd.Text = "+";
            this.listViewServers.ButtonAdd.UseVisualStyleBackColor = true;

            this.listViewServers.ButtonRemove.AutoSize = true;
            this.listViewServers.ButtonRemove.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.listViewServers.ButtonRemove.Location = new System.Drawing.Point(27, 0);
            this.listViewServers.ButtonRemove.Margin = new System.Windows.Forms.Padding(0);
            this.listViewServers.ButtonRemove.MinimumSize = new System.Drawing.Size(27, 27);
            this.listViewServers.ButtonRemove.Name = "buttonRemove";
            this.listViewServers.ButtonRemove.Size = new System.Drawing.Size(27, 27);
            this.listViewServers.ButtonRemove.TabIndex = 1;
            this.listViewServers.ButtonRemove.Text = "-";
            this.listViewServers.ButtonRemove.UseVisualStyleBackColor = true;

            this.listViewServers.LabelItem.Location = new System.Drawing.Point(57, 0);
            this.listViewServers.LabelItem.Name = "label";
            this.listViewServers.LabelItem.TabIndex = 2;
            this.listViewServers.LabelItem.Text = "Server IP Address";
            this.listViewServers.LabelItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.listViewServers.LabelTitle.Location = new System.Drawing.Point(3, 0);
            this.listViewServers.LabelTitle.Name = "labelTitle";
            this.listViewServers.LabelTitle.TabIndex = 2;
            this.listViewServers.LabelTitle.Text = "DNS Servers";
            this.listViewServers.LabelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.listViewServers.LabelTitle.Visible = false;

            this.listViewServers.ListViewClientSize = new System.Drawing.Size(214, 115);
            this.listViewServers.Location = new System.Drawing.Point(0, 0);
            this.listViewServers.Name = "listViewServers";
            this.listViewServers.ReselectAfterRemove = false;
            this.listViewServers.Size = new System.Drawing.Size(224, 158);
            this.listViewServers.SmallImageList = null;
            this.listViewServers.StateImageList = null;
            this.listViewServers.TabIndex = 0;
            this.listViewServers.SubItemClicked += new com.priroza.udpconfigc.SubItemEventHandler(this.listViewServers_SubItemClicked);
            this.listViewServers.SubItemEndEditing += new com.priroza.udpconfigc.SubItemEndEditingEventHandler(this.listViewServers_SubItemEndEditing);
            this.listViewServers.SizeChanged += new System.EventHandler(this.listViewServers_SizeChanged);

            // 
            // DnsConfigControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "DnsConfigControl";
            this.Size = new System.Drawing.Size(230, 164);

            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        #region Attributes

        private ObservableCollection<IPAddress> servers;

        // Localization
        private L.AutoUpdater localizationUpdater;

        #region Enclosed components

        /// <summary>
        /// Dispose disposes this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private EditableListView listViewServers;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel panel;
        private IPAddressControl iacServer;

        #endregion // Enclosed components

        #endregion // Attributes
    }
}
