/*
 * A single-column list with a title, an item label and "+" and "-" buttons, which edits items in
 * place through a control the caller supplies. "+" appends an empty item and calls BeginEditing.
 * That method lays EditControl over the item's row. Enter, Escape or leaving the control then
 * calls EndEditing, which raises SubItemEndEditing and writes the text back unless the edit is
 * cancelled. UpdateState alone derives which buttons are enabled and whether the busy indicator
 * shows, so it is rerun after every change to the items, the selection, the editing state or the
 * size. EditControl has to be set before "+" is used, since BeginEditing works on it without a
 * null check.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    /// <summary>
    /// Names the list item that was added or removed.
    /// </summary>
    public class EditableListViewItemsAddedOrRemovedArgs : EventArgs
    {
        public EditableListViewItemsAddedOrRemovedArgs(ListViewItem item)
        {
            Item = item;
        }

        public ListViewItem Item { get; private set; }
    }

    /// <summary>
    /// A one-column list with a title, an item label, and "+" and "-" buttons under it. "+"
    /// appends an item and edits it in place through EditControl: Enter ends the edit with the
    /// control's text, Escape or an empty text cancels it. "-" removes the selected item.
    /// </summary>
    public class EditableListView : UserControl
    {
        private TableLayoutPanel tableLayoutPanel;
        private Label labelTitle;
        private Label labelItem;
        private ListView listView;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonAdd;
        private Button buttonRemove;
        private ProgressControl progressControl;

        /// <summary>
        /// Supplied by the caller and reparented to this control while an item is edited.
        /// </summary>
        private Control editControl;
        /// <summary>
        /// Non-null exactly while an edit is open; UpdateState disables both buttons for that time.
        /// </summary>
        private ListViewItem editedItem;
        /// <summary>
        /// int.MaxValue leaves "+" unlimited.
        /// </summary>
        private int maxListEntries = int.MaxValue;
        private bool showProgressIndicatorOnEmptyList;
        /// <summary>
        /// Empty until ListViewClientSize is set, and until then GetPreferredSize counts no room
        /// for the list.
        /// </summary>
        private Size preferredListViewClientSize;

        public event EventHandler<EditableListViewItemsAddedOrRemovedArgs> ItemRemoved;
        public event EventHandler<ListViewItemSelectionChangedEventArgs> ItemSelectionChanged;
        public event SubItemEventHandler SubItemBeginEditing;
        public event SubItemEventHandler SubItemClicked;
        public event SubItemEndEditingEventHandler SubItemEndEditing;

        public EditableListView()
        {
            InitializeComponent();
            // Run once after the parts exist, so the empty list starts with "-" disabled and the
            // indicator set.
            UpdateState();
        }

        #region Parts and list members

        public Label LabelTitle { get { return labelTitle; } }
        public Label LabelItem { get { return labelItem; } }
        public Button ButtonAdd { get { return buttonAdd; } }
        public Button ButtonRemove { get { return buttonRemove; } }

        public ListView.ListViewItemCollection Items { get { return listView.Items; } }
        public ListView.SelectedListViewItemCollection SelectedItems { get { return listView.SelectedItems; } }
        public ListView.ColumnHeaderCollection Columns { get { return listView.Columns; } }

        public ImageList SmallImageList
        {
            get { return listView.SmallImageList; }
            set { listView.SmallImageList = value; }
        }

        public ImageList StateImageList
        {
            get { return listView.StateImageList; }
            set { listView.StateImageList = value; }
        }

        /// <summary>
        /// Gets the list's client size; setting it also gives the size the list asks for in the
        /// preferred size of this control.
        /// </summary>
        public Size ListViewClientSize
        {
            get { return listView.ClientSize; }
            set
            {
                preferredListViewClientSize = value;
                listView.ClientSize = value;
            }
        }

        public void BeginUpdate()
        {
            listView.BeginUpdate();
        }

        public void EndUpdate()
        {
            listView.EndUpdate();
        }

        #endregion

        /// <summary>
        /// The control that edits an item in place; it is moved over the item while editing.
        /// </summary>
        public Control EditControl
        {
            get { return editControl; }
            set
            {
                editControl = value;
                if (editControl != null)
                {
                    // Kept hidden until BeginEditing places and shows it.
                    editControl.Visible = false;
                    editControl.Leave += EditControl_Leave;
                    // Only children the control already has at this point get the Enter and Escape
                    // handling.
                    HookEditKeys(editControl);
                }
            }
        }

        /// <summary>
        /// "+" is enabled while the list holds fewer items.
        /// </summary>
        public int MaxListEntries
        {
            get { return maxListEntries; }
            set
            {
                maxListEntries = value;
                UpdateState();
            }
        }

        /// <summary>
        /// Whether "-" selects the neighbour of the removed item.
        /// </summary>
        public bool ReselectAfterRemove { get; set; }

        /// <summary>
        /// Whether a busy indicator is shown while the list is empty.
        /// </summary>
        public bool ShowProgressIndicatorOnEmptyList
        {
            get { return showProgressIndicatorOnEmptyList; }
            set
            {
                showProgressIndicatorOnEmptyList = value;
                UpdateState();
            }
        }

        /// <summary>
        /// Counts the list with the client size set through ListViewClientSize, not with the size
        /// its items ask for: a column sized to the list would otherwise let the list grow without
        /// end.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Example: buttons asking for 60x30, a preferred list size of 200x100 and both labels
            // 13 high with the title visible give max(60, 200) = 200 by 30 + 100 + 13 + 13 = 156,
            // and then Padding is added.
            Size size = flowLayoutPanelButtons.GetPreferredSize(Size.Empty);
            size.Width = Math.Max(size.Width, preferredListViewClientSize.Width);
            size.Height += preferredListViewClientSize.Height + labelItem.Height + (labelTitle.Visible ? labelTitle.Height : 0);
            return size + Padding.Size;
        }

        public void AddItem(ListViewItem item)
        {
            listView.Items.Add(item);
            UpdateState();
        }

        public void AddItem(string text)
        {
            AddItem(new ListViewItem(text));
        }

        public void RemoveItem(ListViewItem item)
        {
            // ItemRemoved is raised after the item is gone and the buttons are updated, so
            // handlers see the list as it now stands.
            listView.Items.Remove(item);
            UpdateState();
            if (ItemRemoved != null)
            {
                ItemRemoved(this, new EditableListViewItemsAddedOrRemovedArgs(item));
            }
        }

        public void ClearItems()
        {
            // The items are copied to an array first, because RemoveItem changes the collection
            // being walked; each removal raises ItemRemoved.
            foreach (ListViewItem item in listView.Items.Cast<ListViewItem>().ToArray())
            {
                RemoveItem(item);
            }
        }

        #region Editing

        private void HookEditKeys(Control control)
        {
            // A composite edit control, such as a field control, gets the keys in its children.
            control.PreviewKeyDown += EditControl_PreviewKeyDown;
            control.KeyDown += EditControl_KeyDown;
            foreach (Control child in control.Controls)
            {
                HookEditKeys(child);
            }
        }

        private void BeginEditing(ListViewItem item)
        {
            // editedItem is set and the state updated before SubItemBeginEditing, so both buttons
            // are already disabled when handlers run.
            editedItem = item;
            UpdateState();
            if (SubItemBeginEditing != null)
            {
                SubItemBeginEditing(this, new SubItemEventArgs(item, 0));
            }

            // The edit control is laid over the item's row.
            Rectangle bounds = item.Bounds;
            // The item's bounds are in the list's coordinates, while the edit control is a child
            // of this control, so the point is converted by way of the screen.
            Point location = PointToClient(listView.PointToScreen(bounds.Location));
            editControl.Parent = this;
            editControl.Location = location;
            // The width runs from the item's left edge to the right of the list's client area, but
            // never falls below the control's minimum width. With a client width of 200 and an
            // item at x 4 this gives 196; with a MinimumSize width of 250 it gives 250.
            editControl.Width = Math.Max(listView.ClientSize.Width - bounds.X, editControl.MinimumSize.Width);
            editControl.Text = item.Text;
            editControl.Visible = true;
            editControl.BringToFront();
            editControl.Focus();
        }

        private void EndEditing(bool cancel)
        {
            if (editedItem != null)
            {
                ListViewItem item = editedItem;
                // editedItem is cleared first, so a call that arrives while this one runs finds
                // nothing to end. Leave can raise such a call when the focused control is hidden.
                editedItem = null;
                string text = editControl.Text;
                editControl.Visible = false;
                UpdateState();

                // The edit starts cancelled on Escape or on empty text; the item is updated only
                // if Cancel is false after the handlers run. A cancelled "+" leaves its empty item
                // in the list.
                SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(item, 0, text, cancel || string.IsNullOrEmpty(text));
                if (SubItemEndEditing != null)
                {
                    SubItemEndEditing(this, e);
                }
                if (!e.Cancel)
                {
                    // The item takes the event's DisplayText rather than the raw text read from
                    // the control.
                    item.Text = e.DisplayText;
                }
            }
        }

        private void EditControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Marking Enter and Escape as input keys lets them reach KeyDown instead of being
            // handled by the form as dialog keys.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.IsInputKey = true;
            }
        }

        private void EditControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                // SuppressKeyPress also drops the KeyPress, so the key does not reach the edit
                // control as a character.
                e.SuppressKeyPress = true;
                EndEditing(e.KeyCode == Keys.Escape);
            }
        }

        private void EditControl_Leave(object sender, EventArgs e)
        {
            // Leaving the edit control ends the edit as Enter does.
            EndEditing(false);
        }

        #endregion

        private void UpdateState()
        {
            // Both buttons stay disabled during an edit; "-" also needs exactly one selected item.
            buttonAdd.Enabled = editedItem == null && listView.Items.Count < maxListEntries;
            buttonRemove.Enabled = editedItem == null && listView.SelectedItems.Count == 1;

            progressControl.Visible = showProgressIndicatorOnEmptyList && listView.Items.Count == 0;
            if (progressControl.Visible)
            {
                // The indicator is centred over the whole control: a width of 300 and an indicator
                // 32 wide put it at x 134. The Resize handler reruns this to keep it centred.
                progressControl.Location = new Point((Width - progressControl.Width) / 2, (Height - progressControl.Height) / 2);
                progressControl.BringToFront();
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            ListViewItem item = new ListViewItem(string.Empty);
            AddItem(item);
            // The item is scrolled into view before editing, so its Bounds are the row shown on
            // screen.
            item.EnsureVisible();
            BeginEditing(item);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count == 1)
            {
                ListViewItem item = listView.SelectedItems[0];
                // The index is read before removal. Math.Min then selects the item that moved into
                // its place, or the new last item: removing index 2 of 3 leaves 2 items and
                // selects index min(2, 1) = 1.
                int index = item.Index;
                RemoveItem(item);
                if (ReselectAfterRemove && listView.Items.Count > 0)
                {
                    listView.Items[Math.Min(index, listView.Items.Count - 1)].Selected = true;
                }
            }
        }

        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            UpdateState();
            if (ItemSelectionChanged != null)
            {
                ItemSelectionChanged(this, e);
            }
        }

        private void listView_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = listView.HitTest(e.Location);
            if (hit.Item != null && SubItemClicked != null)
            {
                // A click with no sub-item found is reported as column 0.
                SubItemClicked(this, new SubItemEventArgs(hit.Item, hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : 0));
            }
        }

        private void EditableListView_Resize(object sender, EventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// MultiSelect and HideSelection are both off, so there is at most one selection for "-" to
        /// act on and it stays visible when the list loses focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.labelTitle = new Label();
            this.labelItem = new Label();
            this.listView = new ListView();
            this.flowLayoutPanelButtons = new FlowLayoutPanel();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.progressControl = new ProgressControl();
            this.tableLayoutPanel.SuspendLayout();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.labelTitle, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.labelItem, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.listView, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.flowLayoutPanelButtons, 0, 3);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Name = "labelTitle";
            // 
            // labelItem
            // 
            this.labelItem.AutoSize = true;
            this.labelItem.Name = "labelItem";
            // 
            // listView
            // 
            this.listView.Dock = DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
            this.listView.MouseClick += new MouseEventHandler(this.listView_MouseClick);
            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanelButtons.Controls.Add(this.buttonAdd);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonRemove);
            this.flowLayoutPanelButtons.Margin = new Padding(0);
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            // 
            // buttonAdd
            // 
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(27, 27);
            this.buttonAdd.Text = "+";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(27, 27);
            this.buttonRemove.Text = "-";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            // 
            // progressControl
            // 
            this.progressControl.Name = "progressControl";
            this.progressControl.Visible = false;
            // 
            // EditableListView
            // 
            this.Controls.Add(this.progressControl);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "EditableListView";
            this.Resize += new EventHandler(this.EditableListView_Resize);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
