/*
 * Shows config items as an indented list with a state icon per row in an editable list view, and
 * passes user actions to the presenter. UpdateTree rebuilds the whole list depth-first from the
 * root's children, while UpdateTreeItem refreshes one row's text and icon. Boolean flags shared by
 * the handlers decide which list view events reach the presenter. Removals during rebuilds or
 * edits stay in the view, and selection changes during rebuilds or restores are ignored. Tree
 * updates that arrive while a host address is being edited wait in tempRootItem until editing
 * ends. The selected item is remembered by Id so it can be selected again after a rebuild or a
 * refused deselect.
 */
using System;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    /// <summary>
    /// Displays the tree of all config items.
    /// </summary>
    public class DeviceTreeView : DeviceTreeViewPresenter, IDeviceTreeView, ILocalizableComponent
    {
        /// <summary>
        /// True between a deselect the presenter refused and the posted restore that follows it;
        /// while set, selection events do not reach the presenter.
        /// </summary>
        bool cancelingSelection;
        /// <summary>
        /// When false, rows leaving the list view are not reported to the presenter as removals, so
        /// rebuilds and edit cleanup do not remove anything from the device.
        /// </summary>
        bool handleListViewItemRemoved = true;
        bool handleSelectedIndexChanged = true;
        /// <summary>
        /// False while a host address is being edited; UpdateTree then only stores the newest root
        /// in tempRootItem instead of rebuilding under the edit control.
        /// </summary>
        bool handleTreeUpdate = true;
        string selectedItemId;
        IConfigItem tempRootItem;
        /// <summary>
        /// Owned by this view rather than by components, so Dispose frees it separately.
        /// </summary>
        ImageList imageListNodeTypes = new ImageList();
        L.AutoUpdater localizationUpdater;
        #region Windows Form designer generated fields

        private EditableListView listView;
        private TextBox textBoxEdit;
        private ColumnHeader columnHeader1;
        private System.ComponentModel.IContainer components = null;

        #endregion

        public DeviceTreeView()
        {
            InitializeComponent();

            Disposed += new EventHandler(DeviceTreeView_Disposed);

            imageListNodeTypes.ImageSize = new System.Drawing.Size(24, 24);

            // Images are added in five blocks of five, one block per operation state in order;
            // SetItemState computes its index against this layout.
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.network_settings_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.system_management_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.call_recording_32x32_neutral);

            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_idle);
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_idle);
            imageListNodeTypes.Images.Add(Properties.Resources.network_settings_32x32_idle);
            imageListNodeTypes.Images.Add(Properties.Resources.system_management_32x32_idle);
            imageListNodeTypes.Images.Add(Properties.Resources.call_recording_32x32_idle);

            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_starting);
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_starting);
            imageListNodeTypes.Images.Add(Properties.Resources.network_settings_32x32_starting);
            imageListNodeTypes.Images.Add(Properties.Resources.system_management_32x32_starting);
            imageListNodeTypes.Images.Add(Properties.Resources.call_recording_32x32_starting);

            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.network_settings_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.system_management_32x32_neutral);
            imageListNodeTypes.Images.Add(Properties.Resources.call_recording_32x32_neutral);

            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_failure);
            imageListNodeTypes.Images.Add(Properties.Resources.network_32x32_failure);
            imageListNodeTypes.Images.Add(Properties.Resources.network_settings_32x32_failure);
            imageListNodeTypes.Images.Add(Properties.Resources.system_management_32x32_failure);
            imageListNodeTypes.Images.Add(Properties.Resources.call_recording_32x32_failure);

            listView.SmallImageList = imageListNodeTypes;
            listView.EditControl = textBoxEdit;
            // No limit on entries, so a large device tree is never cut short.
            listView.MaxListEntries = int.MaxValue;

            listView.ItemRemoved += new EventHandler<EditableListViewItemsAddedOrRemovedArgs>(listView_ItemRemoved);
            listView.ButtonRemove.EnabledChanged += new EventHandler(ButtonRemove_EnabledChanged);

            localizationUpdater = new L.AutoUpdater(this);
        }

        private void DeviceTreeView_Disposed(object sender, EventArgs e)
        {
            // Lets the presenter release its hold on the view once the control is gone.
            Presenter.ViewDisposed();
        }

        #region IDeviceTreeView implementation
        public void LocalizeComponent()
        {
            listView.LabelItem.Text = L.sOf("Host Address");

            // Localization can run before a presenter is attached, so the call is skipped then.
            if (this.Presenter != null)
                Presenter.LocalizationChanged();
        }

        /// <summary>
        /// Adds the item and then its children in pre-order, each level one indent deeper, so the
        /// flat list reads as a tree. Below the top level, siblings are sorted by Name only, not by
        /// their display text.
        /// </summary>
        private void AddNodeToTree(IConfigItem item, int indentCount)
        {
            var listViewItem = new ListViewItem(BuildItemName(item));
            listViewItem.UseItemStyleForSubItems = false;
            listViewItem.IndentCount = indentCount;
            listViewItem.Tag = item;
            SetItemState(item, listViewItem);
            listView.AddItem( listViewItem );

            // The sub-items are copied into an array and sorted there before the rows are added.
            var subItems = item.SubItems.ToArray();
            Array.Sort<IConfigItem>(subItems, new Comparison<IConfigItem>((i1, i2) => { return i1.Name.CompareTo(i2.Name); }));
            foreach (var subItem in subItems)
                AddNodeToTree(subItem, indentCount + 1);
        }

        /// <summary>
        /// For PropertiesText "A" and Name "B" the result is "A (B)"; with empty or null
        /// PropertiesText it is just "B".
        /// </summary>
        private static string BuildItemName(IConfigItem item)
        {
            string itemName;
            if (!string.IsNullOrEmpty(item.PropertiesText))
                itemName = item.PropertiesText + " (" + item.Name + ")";
            else
                itemName = item.Name;
            return itemName;
        }

        public void UpdateTree(IConfigItem rootItem)
        {
            if (rootItem != null)
            {
                if (handleTreeUpdate)
                {
                    // Cleared because this rebuild uses the newest root, so nothing older waits to
                    // be applied after editing.
                    tempRootItem = null;
                    listView.BeginUpdate();
                    listView.SuspendLayout();
                    handleListViewItemRemoved = false;
                    // ClearItems deselects items. That deselect is no user's: the selection
                    // handler leaves it alone, so the presenter is not asked and selectedItemId
                    // is kept for RestoreSelectedItem to find the item again after the rebuild.
                    string localSelectedItemId = selectedItemId;
                    bool localHandle = handleSelectedIndexChanged;
                    handleSelectedIndexChanged = false;
                    listView.ClearItems();
                    handleSelectedIndexChanged = localHandle;
                    selectedItemId = localSelectedItemId;
                    handleListViewItemRemoved = true;

                    var subItems = rootItem.SubItems.ToArray();
                    // Top-level items sort by their full display text, so items with
                    // PropertiesText are ordered by that text rather than by Name.
                    Array.Sort<IConfigItem>(subItems, new Comparison<IConfigItem>((i1, i2) => { return BuildItemName(i1).CompareTo(BuildItemName(i2)); }));
                    foreach (var subItem in subItems)
                        AddNodeToTree(subItem, 0);

                    RestoreSelectedItem();
                    // A width of -2 makes WinForms size the column to fill the remaining client
                    // width.
                    listView.Columns[0].Width = -2;
                    listView.ResumeLayout();
                    listView.EndUpdate();
                }
                else
                    tempRootItem = rootItem;
            }
        }

        /// <summary>
        /// Rows are found by reference, so an item that is not the same object as a displayed one
        /// changes nothing.
        /// </summary>
        public void UpdateTreeItem(IConfigItem configItem)
        {
            var listViewItem = FindListViewItem(configItem);
            if (listViewItem != null)
            {
                listViewItem.Text = BuildItemName(configItem);
                SetItemState(configItem, listViewItem);
            }
        }

        private static void SetItemState(IConfigItem configItem, ListViewItem listViewItem)
        {
            // Picks the block by OperationState and the entry in it by ItemType. For example, with
            // ConfigItemType.Max equal to 5, state 2 and type 3 give 2 * 5 + 3 = 13, the
            // fourteenth image.
            listViewItem.ImageIndex = ((int)configItem.OperationState * (int)ConfigItemType.Max) + (int)configItem.ItemType;
        }

        /// <summary>
        /// gets or sets selected config item in view
        /// </summary>
        public IConfigItem SelectedTreeItem
        {
            get
            {
                if (listView.SelectedItems.Count > 0)
                    return listView.SelectedItems[0].Tag as IConfigItem;
                else
                    return null;
            }
            set
            {
                // Selecting a row here raises ItemSelectionChanged, so the presenter is told about
                // it like a user click.
                var listViewItem = FindListViewItem(value);
                if (listViewItem != null)
                    listViewItem.Selected = true;
            }
        }

        /// <summary>
        /// Linear scan that compares Tag by reference, not by Id.
        /// </summary>
        private ListViewItem FindListViewItem(IConfigItem configItem)
        {
            foreach(ListViewItem listViewItem in listView.Items)
                if (listViewItem.Tag == configItem)
                    return listViewItem;
            return null;
        }

        /// <summary>
        /// saves config item id of selected config item
        /// </summary>
        private void SaveSelectedItemId()
        {
            // Reset first so that no selection or a multiple selection leaves no saved Id.
            selectedItemId = null;
            if (listView.SelectedItems.Count == 1)
            {
                IConfigItem configItem = listView.SelectedItems[0].Tag as IConfigItem;
                if (configItem != null)
                    selectedItemId = configItem.Id;
            }
        }

        /// <summary>
        /// restores selected config item 
        /// </summary>
        private void RestoreSelectedItem()
        {
            // set state of all items according to saved config item id
            bool localHandle = handleSelectedIndexChanged;
            // Turned off so that the changes below are not reported to the presenter as user
            // selections.
            handleSelectedIndexChanged = false;
            foreach (ListViewItem listViewItem in listView.Items)
            {
                bool selected = false;
                IConfigItem configItem = listViewItem.Tag as IConfigItem;
                if (configItem != null && configItem.Id == selectedItemId)
                    selected = true;
                // Only rows whose state differs are touched, which avoids needless selection
                // changes on the list view.
                if (selected != listViewItem.Selected)
                    listViewItem.Selected = selected;
            }
            handleSelectedIndexChanged = localHandle;
        }

        private void listView_SubItemBeginEditing(object sender, SubItemEventArgs e)
        {
            // Stops tree rebuilds until SubItemEndEditing, so the row being edited is not cleared
            // away.
            handleTreeUpdate = false;
        }

        private void listView_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            // Only a confirmed edit adds a host; in either case the temporary row is removed
            // afterwards.
            if (!e.Cancel)
                Presenter.AddingHostItem(e.DisplayText);

            handleListViewItemRemoved = false;  // we don't want that the host item is removed from device, just from view
            listView.RemoveItem(e.Item);
            handleListViewItemRemoved = true;
            // Re-enabled before the call so that UpdateTree can apply any root stored during
            // editing; with none stored, tempRootItem is null and nothing happens.
            handleTreeUpdate = true;
            UpdateTree(tempRootItem);
        }

        private void listView_ItemRemoved(object sender, EditableListViewItemsAddedOrRemovedArgs e)
        {
            if (handleListViewItemRemoved)
            {
                IConfigItem item = e.Item.Tag as IConfigItem;
                if (item != null)
                {
                    // Turned off during the presenter call so that rows the presenter removes from
                    // the view in turn are not reported as further removals.
                    handleListViewItemRemoved = false;
                    Presenter.RemovingItem(item);
                    handleListViewItemRemoved = true;
                }
            }
        }

        private void ButtonRemove_EnabledChanged(object sender, EventArgs e)
        {
            // The presenter is only consulted when exactly one row is selected.
            if (listView.SelectedItems.Count == 1)
            {
                IConfigItem item = listView.SelectedItems[0].Tag as IConfigItem;
                // The &= can only turn the button off, never on. Turning it off raises
                // EnabledChanged again, but it is then already false and stays false, so the
                // handler does not loop.
                listView.ButtonRemove.Enabled &= Presenter.IsItemRemovable(item);
            }
        }

        /// <summary>
        /// Runs for every selection change unless a restore is underway. A refused deselect starts
        /// a cancel sequence: the next selected event restores the saved selection after the
        /// current event has finished and ends the sequence.
        /// </summary>
        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (handleSelectedIndexChanged)
            {
                IConfigItem item = e.Item.Tag as IConfigItem;

                if (item != null)
                {
                    if (!e.IsSelected)
                    {
                        // While a cancel is underway, further deselects go through without asking
                        // the presenter.
                        if (!cancelingSelection && !Presenter.ItemDeselected(item))
                        {
                            cancelingSelection = true;
                            // The saved selection and presenter state stay unchanged; the selected
                            // event for the new row follows and posts the restore.
                            return;
                        }
                    }
                    else
                    {
                        if (!cancelingSelection)
                        {
                            // The presenter is told first and the Id is saved after, so the Id
                            // always matches the row the user chose.
                            Presenter.NewItemSelected(item);
                            SaveSelectedItemId();
                        }
                        else
                        {
                            // A refused change: the restore is posted because changing Selected
                            // inside this handler would re-enter it while the list view is still
                            // changing selection. No further selection event follows the click,
                            // so normal selection handling resumes after the restore.
                            BeginInvoke((MethodInvoker)(() =>
                            {
                                RestoreSelectedItem();
                                // Cleared only after the restore, so events raised while it runs
                                // are still treated as part of the cancel.
                                cancelingSelection = false;
                            }));
                        }
                    }
                }
            }
        }

        private void listView_ClientSizeChanged(object sender, EventArgs e)
        {
            // Keeps the single column as wide as the list view when the control is resized.
            listView.Columns[0].Width = -2;   // adjusts column to client size of listview
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The image list was not added to components, so it is freed here along with them.
                imageListNodeTypes.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxEdit = new System.Windows.Forms.TextBox();
            this.listView = new com.priroza.udpconfigc.UI.View.WinForms.EditableListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // textBoxEdit
            // 
            this.textBoxEdit.Location = new System.Drawing.Point(13, 31);
            this.textBoxEdit.Name = "textBoxEdit";
            this.textBoxEdit.Size = new System.Drawing.Size(100, 20);
            this.textBoxEdit.TabIndex = 1;
            this.textBoxEdit.Visible = false;
            // 
            // listView
            // 
            this.listView.AutoSize = true;
            this.listView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.LabelItem.AutoSize = true;
            this.listView.LabelItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.LabelItem.Location = new System.Drawing.Point(57, 0);
            this.listView.LabelItem.Name = "labelItem";
            this.listView.LabelItem.Size = new System.Drawing.Size(107, 27);
            this.listView.LabelItem.TabIndex = 2;
            this.listView.LabelItem.Text = "Host Address";
            this.listView.LabelItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.listView.LabelTitle.AutoSize = true;
            this.listView.LabelTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.LabelTitle.Location = new System.Drawing.Point(3, 0);
            this.listView.LabelTitle.Name = "labelTitle";
            this.listView.LabelTitle.Size = new System.Drawing.Size(167, 13);
            this.listView.LabelTitle.TabIndex = 2;
            this.listView.LabelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.listView.LabelTitle.Visible = false;
            this.listView.ListViewClientSize = new System.Drawing.Size(163, 107);
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.ShowProgressIndicatorOnEmptyList = true;
            this.listView.Size = new System.Drawing.Size(150, 150);
            this.listView.SmallImageList = null;
            this.listView.StateImageList = null;
            this.listView.TabIndex = 0;
            this.listView.SubItemBeginEditing += new com.priroza.udpconfigc.SubItemEventHandler(this.listView_SubItemBeginEditing);
            this.listView.SubItemEndEditing += new com.priroza.udpconfigc.SubItemEndEditingEventHandler(this.listView_SubItemEndEditing);
            this.listView.ItemSelectionChanged += new System.EventHandler<System.Windows.Forms.ListViewItemSelectionChangedEventArgs>(this.listView_ItemSelectionChanged);
            this.listView.ClientSizeChanged += new System.EventHandler(this.listView_ClientSizeChanged);
            // 
            // DeviceTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxEdit);
            this.Controls.Add(this.listView);
            this.Name = "DeviceTreeView";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }

    /// <summary>
    /// The presenter to show all config items as a tree.
    /// </summary>
    public class DeviceTreeViewPresenter : View<Presenter.IDeviceTreePresenter>
    {
    }

}
