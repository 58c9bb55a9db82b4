/*
 * Edits translation catalogs side by side in a grid. One catalog per language is read and merged
 * into a DataTable whose first column holds each message key and whose other columns hold each
 * language's text, and that table is bound to a two-column grid. Combo boxes drawn over the grid's
 * column headers choose which table column each grid column shows, and choosing a translation
 * language also switches the application's language. Selecting a row fills the text boxes below
 * it, and typing in the translation box writes straight back into that row's DataRow and sets the
 * changed flag. Saving copies the table into the catalogs, writes every file and reloads them;
 * e-mail zips the modified files in the temp folder and sends them through Mapi.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    public class PoEditForm : BaseForm, ILocalizableComponent {
        /// <summary>
        /// One entry per language, in Lang order; the table's language columns and the translation
        /// combo's items follow this same order, so list position i matches table column i + 1.
        /// </summary>
        private List<CatalogInfo> catalogs = new List<CatalogInfo>();
        /// <summary>
        /// Column 0 holds the L.Key of each message; every other column holds one language's text,
        /// which may be null.
        /// </summary>
        private DataTable translations;
        /// <summary>
        /// Placed inside the grid over the header of grid column 0; its items are "Message ID"
        /// followed by every language.
        /// </summary>
        private ComboBox comboBoxHeaderReference;
        /// <summary>
        /// Placed over the header of grid column 1; it lists only languages, so its SelectedIndex +
        /// 1 is the matching table column.
        /// </summary>
        private ComboBox comboBoxHeaderTranslation;
        /// <summary>
        /// The table row that translation edits are written into. It is null when no single row is
        /// selected.
        /// </summary>
        private DataRow activeDataRow;
        private L.AutoUpdater localizationUpdater;
        /// <summary>
        /// Set by any edit to a translation and cleared by Init. It drives the Save button and the
        /// prompts before e-mailing and closing.
        /// </summary>
        private bool changed = false;

        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanelReferenceTranslation;
        private GroupBox groupBoxReference;
        private GroupBox groupBoxTranslation;
        private DataGridView dataGridViewTranslations;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripStatusLabelUntranslatedStrings;
        private ToolStripStatusLabel toolStripStatusLabelUntranslatedStringsValue;
        private EqualButtonSizeToolStrip toolStrip;
        private ToolStripButton toolStripButtonPrevious;
        private ToolStripButton toolStripButtonNext;
        private ControlCharRichTextBox textBoxTranslation;
        /// <summary>
        /// Grid column 0. Its DataPropertyName is set by the reference combo to a table column
        /// name.
        /// </summary>
        private DataGridViewTextBoxColumn Reference;
        /// <summary>
        /// Grid column 1. It shows the language picked in the translation combo, and every
        /// untranslated search reads this column.
        /// </summary>
        private DataGridViewTextBoxColumn Translation;
        private TableLayoutPanel tableLayoutPanelReference;
        private ControlCharRichTextBox textBoxMsgId;
        private TextBox textBoxMsgCtxt;
        private Label labelId;
        private Label labelMsgCtxt;
        private ToolStripButton toolStripButtonSave;
        private ToolStripButton toolStripButtonEMail;
        private SplitContainer splitContainerDialog;
        private ToolStripButton toolStripButtonControlChars;

        class CatalogInfo {
            Lang language;
            string languageString;
            MsgCatalog catalog;

            /// <summary>
            /// Reads the catalog file for the language's code as soon as the entry is created, so
            /// building the list loads every file.
            /// </summary>
            public CatalogInfo(Lang language) {
                this.language = language;
                this.languageString = L.LangToString(language);
                this.catalog = MsgCatalog.ReadPoFile(L.LangToLanguageCode(language));
            }

            public Lang Language {
                get { return language; }
            }

            public string LanguageString {
                get { return languageString; }
            }

            public MsgCatalog Catalog {
                get { return catalog; }
            }
        }

        /// <summary>
        /// AutoGenerateColumns is off so the grid keeps only its two designer columns. The combos
        /// are added as child controls of the grid so they can sit over the header cells. They stay
        /// empty until Init fills them on Load.
        /// </summary>
        public PoEditForm() {
            InitializeComponent();

            dataGridViewTranslations.AutoGenerateColumns = false;

            comboBoxHeaderReference = new ComboBox();
            comboBoxHeaderReference.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxHeaderReference.Visible = true;
            comboBoxHeaderReference.SelectedValueChanged += new EventHandler(comboBoxHeaderReference_SelectedValueChanged);
            this.dataGridViewTranslations.Controls.Add(comboBoxHeaderReference);

            comboBoxHeaderTranslation = new ComboBox();
            comboBoxHeaderTranslation.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxHeaderTranslation.Visible = true;
            comboBoxHeaderTranslation.SelectedValueChanged += new EventHandler(comboBoxHeaderTranslation_SelectedValueChanged);
            this.dataGridViewTranslations.Controls.Add(comboBoxHeaderTranslation);

            this.localizationUpdater = new L.AutoUpdater(this);
        }

        #region Localization

        /// <summary>
        /// Sets every visible caption through L.sOf, so the labels follow the current application
        /// language.
        /// </summary>
        public void LocalizeComponent() {
            this.Text = L.sOf("Translation Tool");

            this.toolStripButtonPrevious.Text = L.sOf("&Previous Untranslated");
            this.toolStripButtonNext.Text = L.sOf("&Next Untranslated");
            this.toolStripButtonSave.Text = L.sOf("&Save");
            this.toolStripButtonEMail.Text = L.sOf("&E-mail");
            this.toolStripButtonControlChars.Text = L.sOf("Show Control Characters");

            this.groupBoxReference.Text = L.sOf("Reference");
            this.groupBoxTranslation.Text = L.sOf("Translation");

            this.labelId.Text = L.sOf("ID");
            this.labelMsgCtxt.Text = L.sOf("Context");

            this.toolStripStatusLabelUntranslatedStrings.Text = L.sOf("Untranslated strings:");
        }

        #endregion

        #region Event Handlers

        private void PoEditForm_Load(object sender, EventArgs e) {
            Init();
        }

        /// <summary>
        /// The selected row and both combo texts are read before the reload, so a reload after
        /// saving brings back the same view. On the first run the combos are empty, so the
        /// reference column falls back to "Message ID" and the translation column falls back to the
        /// current application language.
        /// </summary>
        private void Init() {
            int rowIndex = SelectedRow;

            string langReference = comboBoxHeaderReference.Text;
            string langTranslation = comboBoxHeaderTranslation.Text;

            changed = false;

            LoadCatalogs();
            PopulateDataTableFromCatalogs();

            comboBoxHeaderReference.Items.Clear();
            comboBoxHeaderReference.Items.Add("Message ID");
            foreach (CatalogInfo info in catalogs) {
                comboBoxHeaderReference.Items.Add(info.LanguageString);
            }
            // Setting Text picks the matching item, and the change handler rebinds the grid column
            // to the table column with that name.
            comboBoxHeaderReference.Text = string.IsNullOrEmpty(langReference) ? comboBoxHeaderReference.Items[0].ToString() : langReference;

            comboBoxHeaderTranslation.Items.Clear();
            foreach (CatalogInfo info in catalogs) {
                comboBoxHeaderTranslation.Items.Add(info.LanguageString);
            }
            comboBoxHeaderTranslation.Text = string.IsNullOrEmpty(langTranslation) ? L.LangToString(L.GetLanguage()) : langTranslation;

            SetComboBoxSizes();

            // With no earlier selection, the first row is selected. SelectRow needs the index to
            // be inside the grid.
            SelectRow(rowIndex >= 0 ? rowIndex : 0);
            UpdateSaveButtonState();
            UpdateStatusCounters();
        }

        /// <summary>
        /// Replaces the whole list on every call, so each Init reads the files fresh from disk.
        /// </summary>
        private void LoadCatalogs() {
            catalogs.Clear();
            // Every Lang value from English up to, but not including, Max is loaded in order.
            // catalogs[0] is English and supplies the row keys, and table columns follow this same
            // order.
            for (Lang lang = Lang.English; lang < Lang.Max; ++lang) {
                CatalogInfo info = new CatalogInfo(lang);
                catalogs.Add(info);
            }
        }

        /// <summary>
        /// On error, Retry writes the same file again and Ignore goes on to the next file. Abort
        /// skips every remaining file; files already written stay written. Returns whether every
        /// file was written.
        /// </summary>
        private bool WriteCatalogs() {
            bool written = true;
            foreach (CatalogInfo info in catalogs) {
                bool retry;
                bool abort = false;
                do {
                    retry = false;
                    try {
                        MsgCatalog.WritePoFile(info.Catalog, false);
                    }
                    catch {
                        switch (MessageSheet.Show(this, string.Format(L.sOf("Could not save \"{0}\" translation file."), info.LanguageString), MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error)) {
                            case DialogResult.Retry:
                                retry = true;
                                break;
                            case DialogResult.Abort: {
                                    abort = true;
                                    break;
                                }
                        }
                        // Retry leaves the result unchanged, so a file that succeeds on a later
                        // try still counts as written. Ignore clears the result, and so does Abort
                        // before the method returns.
                        written &= retry;
                    }
                } while (retry);
                if (abort) {
                    return false;
                }
            }
            return written;
        }

        /// <summary>
        /// The grid is unbound first, so it never shows a table that is only half built.
        /// </summary>
        private void PopulateDataTableFromCatalogs() {
            dataGridViewTranslations.DataSource = null;

            translations = new DataTable();

            DataColumn col = new DataColumn("Message ID");
            col.DataType = typeof(L.Key);
            translations.Columns.Add(col);
            // Makes sorting, searching and filtering in the table compare strings with case.
            translations.CaseSensitive = true;

            foreach (CatalogInfo info in catalogs) {
                col = new DataColumn(info.LanguageString);
                col.AllowDBNull = true;
                translations.Columns.Add(col);
            }

            // Rows come only from the first catalog's keys, so a key found only in another
            // language gets no row. The entry with an empty message ID, which in a PO file holds
            // the header, is skipped.
            foreach (L.Key key in catalogs[0].Catalog.Keys) {
                if (key.MsgId != "") {
                    object[] itemArray = new object[translations.Columns.Count];
                    int i = 0;

                    DataRow row = translations.NewRow();
                    itemArray[i++] = key;
                    foreach (CatalogInfo info in catalogs) {
                        itemArray[i++] = info.Catalog.Get(key);
                    }
                    row.ItemArray = itemArray;
                    translations.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Table column i is written into catalogs[i - 1], which relies on both following the same
        /// order. A DBNull or null cell reaches Set as null.
        /// </summary>
        private void UpdateCatalogsFromDataTable() {
            foreach (DataRow row in translations.Rows) {
                int i = 1;
                foreach (CatalogInfo info in catalogs) {
                    L.Key key = row.ItemArray[0] as L.Key;
                    if (key != null) {
                        string value = row.ItemArray[i++] as string;

                        info.Catalog.Set(key, value);
                    }
                }
            }
        }

        private void comboBoxHeaderReference_SelectedValueChanged(object sender, EventArgs e) {
            this.dataGridViewTranslations.Columns[0].DataPropertyName = comboBoxHeaderReference.Text;
            // After the DataPropertyName changes, the grid is bound again so the column shows the
            // newly chosen field. Mono binds anew only when the data source itself changes.
            this.dataGridViewTranslations.DataSource = null;
            this.dataGridViewTranslations.DataSource = translations;
            // The grid column's content has just changed, so the text boxes and navigation buttons
            // are refreshed for the row that is still selected.
            int rowIndex = GetSelectedRowIndex();
            UpdateTextBoxesFromSelectedRow(rowIndex);
            UpdatePreviousNextButtonStates(rowIndex);
        }

        private void comboBoxHeaderTranslation_SelectedValueChanged(object sender, EventArgs e) {
            // Rebinding follows the same steps as the reference combo's handler. The untranslated
            // count is refreshed as well, because it is computed over this column.
            this.dataGridViewTranslations.Columns[1].DataPropertyName = comboBoxHeaderTranslation.Text;
            this.dataGridViewTranslations.DataSource = null;
            this.dataGridViewTranslations.DataSource = translations;
            int rowIndex = GetSelectedRowIndex();
            UpdateTextBoxesFromSelectedRow(rowIndex);
            UpdatePreviousNextButtonStates(rowIndex);
            UpdateStatusCounters();

            // The application switches to the language being edited.
            L.SetLanguage(L.StringToLang(comboBoxHeaderTranslation.Text));
        }

        private void dataGridViewTranslations_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
            SetComboBoxSizes();
        }

        /// <summary>
        /// The null check matters because the grid is built and wired to ColumnWidthChanged in
        /// InitializeComponent, before the constructor creates the combos. Row index -1 of
        /// GetCellDisplayRectangle is the header row. Each combo covers the left half of its header
        /// cell; for example, a 600-pixel header gets a 300-pixel combo.
        /// </summary>
        private void SetComboBoxSizes() {
            if (comboBoxHeaderReference != null && comboBoxHeaderTranslation != null) {
                comboBoxHeaderReference.Location = dataGridViewTranslations.GetCellDisplayRectangle(0, -1, true).Location;
                Size size = dataGridViewTranslations.Columns[0].HeaderCell.Size;
                size.Width /= 2;
                comboBoxHeaderReference.Size = size;

                comboBoxHeaderTranslation.Location = dataGridViewTranslations.GetCellDisplayRectangle(1, -1, true).Location;
                size = dataGridViewTranslations.Columns[1].HeaderCell.Size;
                size.Width /= 2;
                comboBoxHeaderTranslation.Size = size;
            }
        }

        private void dataGridViewTranslations_SelectionChanged(object sender, EventArgs e) {
            int rowIndex = GetSelectedRowIndex();
            // The active row must change before the text boxes are filled. Filling the translation
            // box raises TextChanged, which compares the box against activeDataRow and would
            // otherwise write the new row's text into the old row.
            activeDataRow = GetDataRowFromViewIndex(rowIndex);
            UpdateTextBoxesFromSelectedRow(rowIndex);
            UpdatePreviousNextButtonStates(rowIndex);
        }

        /// <summary>
        /// Returns -1 unless exactly one row is selected; since MultiSelect is off, that means no
        /// selection.
        /// </summary>
        private int GetSelectedRowIndex() {
            int index;
            if (dataGridViewTranslations.SelectedRows.Count == 1) {
                index = dataGridViewTranslations.SelectedRows[0].Index;
            }
            else {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// The grid row index is turned into the table row through its bound DataRowView, so the
        /// result stays correct even when the view's order differs from the table's. It returns
        /// null for an index outside the grid.
        /// </summary>
        private DataRow GetDataRowFromViewIndex(int viewRowIndex) {
            DataRow row = null;
            if (viewRowIndex >= 0 && viewRowIndex < dataGridViewTranslations.Rows.Count) {
                row = (dataGridViewTranslations.Rows[viewRowIndex].DataBoundItem as System.Data.DataRowView).Row;
            }
            return row;
        }

        /// <summary>
        /// The context always comes from the key in table column 0. The ID box shows grid column 0,
        /// which is the key's message ID when "Message ID" is chosen and otherwise that language's
        /// text.
        /// </summary>
        private void UpdateTextBoxesFromSelectedRow(int rowIndex) {
            if (rowIndex >= 0 && rowIndex < dataGridViewTranslations.Rows.Count) {
                L.Key key = GetDataRowFromViewIndex(rowIndex).ItemArray[0] as L.Key;
                this.textBoxMsgCtxt.Text = key.MsgCtxt;
                key = dataGridViewTranslations.Rows[rowIndex].Cells[0].Value as L.Key;
                this.textBoxMsgId.Text = key != null ? key.MsgId : dataGridViewTranslations.Rows[rowIndex].Cells[0].Value as string;
                this.textBoxTranslation.Text = dataGridViewTranslations.Rows[rowIndex].Cells[1].Value as string;
            }
            else {
                // This path clears the boxes without marking a change, because the selection
                // handler has already set activeDataRow to null.
                this.textBoxMsgId.Text = null;
                this.textBoxMsgCtxt.Text = null;
                this.textBoxTranslation.Text = null;
            }
        }

        /// <summary>
        /// A negative index is treated as 0. In that case Next searches from row 1 on and Previous
        /// finds nothing.
        /// </summary>
        private void UpdatePreviousNextButtonStates(int rowIndex) {
            if (rowIndex < 0) {
                rowIndex = 0;
            }
            this.toolStripButtonNext.Enabled = (FindNextUntranslatedRow(rowIndex, true) >= 0);
            this.toolStripButtonPrevious.Enabled = (FindNextUntranslatedRow(rowIndex, false) >= 0);
        }

        /// <summary>
        /// Only when grid column 0 shows keys, each key is drawn with its context in brackets; for
        /// example, context "Menu" and ID "Open" show as "[Menu] Open".
        /// </summary>
        private void dataGridViewTranslations_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.ColumnIndex == 0 && dataGridViewTranslations.Columns[0].DataPropertyName == "Message ID") {
                L.Key key = e.Value as L.Key;
                if (key != null) {
                    if (key.MsgCtxt != null) {
                        e.Value = "[" + key.MsgCtxt + "] " + key.MsgId;
                    }
                    else {
                        e.Value = key.MsgId;
                    }
                }
            }
        }

        private void toolStripButtonPrevious_Click(object sender, EventArgs e) {
            GotoNextUntranslatedRow(this.dataGridViewTranslations.CurrentRow.Index, false);
        }

        private void toolStripButtonNext_Click(object sender, EventArgs e) {
            GotoNextUntranslatedRow(this.dataGridViewTranslations.CurrentRow.Index, true);
        }

        /// <summary>
        /// Does nothing when no untranslated row lies in that direction.
        /// </summary>
        private void GotoNextUntranslatedRow(int fromRowIndex, bool next) {
            int rowIndex = FindNextUntranslatedRow(fromRowIndex, next);
            if (rowIndex >= 0) {
                SelectRow(rowIndex);
            }
        }

        private int SelectedRow {
            get {
                int index = -1;
                if (dataGridViewTranslations.SelectedRows.Count == 1) {
                    index = dataGridViewTranslations.SelectedRows[0].Index;
                }
                return index;
            }
        }

        /// <summary>
        /// Setting CurrentCell moves the grid's current row. Once the row is current, the selection
        /// handler is run directly, so the active row, text boxes and buttons are refreshed whether
        /// or not the grid raised SelectionChanged. A second run repeats the same values and marks
        /// no change.
        /// </summary>
        private void SelectRow(int rowIndex) {
            dataGridViewTranslations.Rows[rowIndex].Selected = true;
            dataGridViewTranslations.CurrentCell = dataGridViewTranslations.Rows[rowIndex].Cells[0];
            if (dataGridViewTranslations.CurrentRow.Index == rowIndex) {
                dataGridViewTranslations_SelectionChanged(dataGridViewTranslations, null);
            }
        }

        /// <summary>
        /// The search starts one row past from and never checks from itself. A null or empty cell
        /// in grid column 1 counts as untranslated. It returns -1 when there is no such row; for
        /// example, with 5 rows and from 2, Next checks rows 3 and 4 and Previous checks rows 1 and
        /// 0.
        /// </summary>
        private int FindNextUntranslatedRow(int from, bool next) {
            int first = -1;
            int dir = next ? 1 : -1;
            int rowIndex = from + dir;
            while ((next && rowIndex < dataGridViewTranslations.Rows.Count) || (!next && rowIndex >= 0)) {
                string text = dataGridViewTranslations.Rows[rowIndex].Cells[1].Value as string;
                if (string.IsNullOrEmpty(text)) {
                    first = rowIndex;
                    break;
                }
                else {
                    rowIndex += dir;
                }
            }
            return first;
        }

        private void toolStripButtonSave_Click(object sender, EventArgs e) {
            SaveChanges();
        }

        /// <summary>
        /// The table is copied into the catalogs before writing. Init then reloads from disk, so
        /// the grid afterwards shows what the files hold; after a file that was not written, the
        /// grid keeps the edits so that they can be saved again.
        /// </summary>
        private void SaveChanges() {
            UpdateCatalogsFromDataTable();
            bool written = WriteCatalogs();
            // L.Reload runs whether or not every file was written.
            L.Reload();
            if (written) {
                Init();
            }
        }

        /// <summary>
        /// Looks first only at files newer than the installed ones. If there are none, the user may
        /// choose to send older modified files instead; otherwise the result stays empty.
        /// </summary>
        private IEnumerable<string> CreateModifiedTranslationFileList() {
            IEnumerable<string> fileList = CreateModifiedTranslationFileList(false);
            if (fileList.Count() == 0) {
                if (MessageSheet.Show(this, L.sOf("There are no modified translation files newer than the installed files. Do want to send older modified translation files instead?"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    fileList = CreateModifiedTranslationFileList(true);
                }
            }
            return fileList;
        }

        /// <summary>
        /// A catalog is listed only when GetModifiedPoFileName returns a path for it.
        /// </summary>
        private List<string> CreateModifiedTranslationFileList(bool includeOlderFiles) {
            List<string> fileList = new List<string>();
            foreach (CatalogInfo info in catalogs) {
                string fileName = info.Catalog.GetModifiedPoFileName(includeOlderFiles);
                if (fileName != null) {
                    fileList.Add(fileName);
                }
            }
            return fileList;
        }

        /// <summary>
        /// If the user declines to save, the files on disk are sent as they are, without the edits
        /// still in the grid.
        /// </summary>
        private void toolStripButtonEMail_Click(object sender, EventArgs e) {
            if (changed) {
                if (MessageSheet.Show(this, L.sOf("You have unsaved changes. Do you want to save the changes before sending the e-mail?"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    SaveChanges();
                }
            }

            IEnumerable<string> fileList = CreateModifiedTranslationFileList();
            if (fileList.Count() == 0) {
                MessageSheet.Show(this, L.sOf("There are no modified translation files to send."), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The name carries the date and time to the minute. The zip is deleted after sending,
            // and a failure to delete it is ignored.
            string zip = Path.Combine(Path.GetTempPath(), "translations-" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".zip");
            CreateZipFile(zip, fileList);

            EmailFile(zip);

            try {
                File.Delete(zip);
            }
            catch { }
        }

        /// <summary>
        /// The Mapi calls run in a fixed order: log on, add the recipient, attach the file, send,
        /// then log off.
        /// </summary>
        private static void EmailFile(string fileName) {
            Mapi mapi = new Mapi();
            mapi.Logon(IntPtr.Zero);
            mapi.AddRecip("info@vendor.example", null, false);
            mapi.Attach(fileName);
            mapi.Send("New translation files for EyeSDN software", "Please find attached new translation files for the EyeSDN software.");
            mapi.Logoff();
        }

        /// <summary>
        /// Package writes an OPC zip, which also gets its own content-types entry. OpenOrCreate
        /// adds to a zip that already exists under the same name. Each part is named after the file
        /// name alone, so an existing part of that name is deleted before it is replaced.
        /// </summary>
        private static void CreateZipFile(string zipFileName, IEnumerable<string> fileList) {
            using (Package package = Package.Open(zipFileName, FileMode.OpenOrCreate)) {
                foreach (string fileName in fileList) {
                    Uri partUri = PackUriHelper.CreatePartUri(new Uri(Path.GetFileName(fileName), UriKind.Relative));
                    if (package.PartExists(partUri)) {
                        package.DeletePart(partUri);
                    }
                    PackagePart part = package.CreatePart(partUri, "", CompressionOption.Normal);

                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                        using (Stream stream = part.GetStream()) {
                            // The buffer is at most 4096 bytes. A shorter file, say 1000 bytes,
                            // gets a buffer of its own length, and an empty file gives a 0-byte
                            // buffer whose first Read returns 0, which leaves the part empty.
                            long segmentSize = fileStream.Length < 4096 ? fileStream.Length : 4096;
                            byte[] seg = new byte[segmentSize];
                            int bytesRead = 0;
                            while ((bytesRead = fileStream.Read(seg, 0, seg.Length)) != 0) {
                                stream.Write(seg, 0, bytesRead);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes into the table column of the language chosen in the translation combo. ItemArray
        /// is read, changed and assigned back as a whole, because changing the array alone does not
        /// update the row.
        /// </summary>
        private void textBoxTranslation_TextChanged(object sender, EventArgs e) {
            if (activeDataRow != null) {
                object[] itemArray = activeDataRow.ItemArray;
                string text = itemArray[comboBoxHeaderTranslation.SelectedIndex + 1] as string;
                // A null cell is compared as an empty string, so filling an empty box for an
                // untranslated row is not counted as an edit.
                if (text == null) {
                    text = string.Empty;
                }
                if (text != textBoxTranslation.Text) {
                    itemArray[comboBoxHeaderTranslation.SelectedIndex + 1] = textBoxTranslation.Text;
                    activeDataRow.ItemArray = itemArray;
                    changed = true;
                    UpdateStatusCounters();
                    UpdateSaveButtonState();
                }
            }
        }

        private void toolStripButtonControlChars_CheckedChanged(object sender, EventArgs e) {
            textBoxMsgId.ShowControlChars = textBoxTranslation.ShowControlChars = toolStripButtonControlChars.Checked;
        }

        #endregion

        #region Helper Methods

        private void UpdateSaveButtonState() {
            this.toolStripButtonSave.Enabled = changed;
        }

        /// <summary>
        /// Shows untranslated rows over all grid rows, for example "3/120", for the language
        /// currently in grid column 1.
        /// </summary>
        private void UpdateStatusCounters() {
            toolStripStatusLabelUntranslatedStringsValue.Text = CountUntranslatedStrings().ToString() + "/" + this.dataGridViewTranslations.Rows.Count.ToString();
        }

        /// <summary>
        /// Each search resumes after the last hit, so every row is checked once.
        /// </summary>
        private int CountUntranslatedStrings() {
            int count = 0;
            // The search starts one row past from, so -1 makes it check row 0 too.
            int from = FindNextUntranslatedRow(-1, true);
            while (from >= 0) {
                count++;
                from = FindNextUntranslatedRow(from, true);
            }

            return count;
        }

        #endregion

        /// <summary>
        /// Asks only while there are unsaved edits, and answering No keeps the form open.
        /// </summary>
        private void PoEditForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (changed) {
                if (MessageSheet.Show(this, L.sOf("There are unsaved changes. Do you really want to close the editor?"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
                    e.Cancel = true;
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the event handlers. Load runs Init, so catalogs are read
        /// only when the form is first shown.
        /// </summary>
        private void InitializeComponent() {
            DataGridViewCellStyle alternatingRowsStyle = new DataGridViewCellStyle();
            this.tableLayoutPanelReferenceTranslation = new TableLayoutPanel();
            this.groupBoxReference = new GroupBox();
            this.tableLayoutPanelReference = new TableLayoutPanel();
            this.textBoxMsgId = new ControlCharRichTextBox();
            this.textBoxMsgCtxt = new TextBox();
            this.labelId = new Label();
            this.labelMsgCtxt = new Label();
            this.groupBoxTranslation = new GroupBox();
            this.textBoxTranslation = new ControlCharRichTextBox();
            this.dataGridViewTranslations = new DataGridView();
            this.Reference = new DataGridViewTextBoxColumn();
            this.Translation = new DataGridViewTextBoxColumn();
            this.statusStrip = new StatusStrip();
            this.toolStripStatusLabelUntranslatedStrings = new ToolStripStatusLabel();
            this.toolStripStatusLabelUntranslatedStringsValue = new ToolStripStatusLabel();
            this.toolStrip = new EqualButtonSizeToolStrip();
            this.toolStripButtonPrevious = new ToolStripButton();
            this.toolStripButtonNext = new ToolStripButton();
            this.toolStripButtonSave = new ToolStripButton();
            this.toolStripButtonEMail = new ToolStripButton();
            this.toolStripButtonControlChars = new ToolStripButton();
            this.splitContainerDialog = new SplitContainer();
            this.tableLayoutPanelReferenceTranslation.SuspendLayout();
            this.groupBoxReference.SuspendLayout();
            this.tableLayoutPanelReference.SuspendLayout();
            this.groupBoxTranslation.SuspendLayout();
            ((ISupportInitialize)(this.dataGridViewTranslations)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.splitContainerDialog.Panel1.SuspendLayout();
            this.splitContainerDialog.Panel2.SuspendLayout();
            this.splitContainerDialog.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanelReferenceTranslation
            //
            this.tableLayoutPanelReferenceTranslation.AutoSize = true;
            this.tableLayoutPanelReferenceTranslation.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelReferenceTranslation.ColumnCount = 2;
            this.tableLayoutPanelReferenceTranslation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelReferenceTranslation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelReferenceTranslation.Controls.Add(this.groupBoxReference, 0, 0);
            this.tableLayoutPanelReferenceTranslation.Controls.Add(this.groupBoxTranslation, 1, 0);
            this.tableLayoutPanelReferenceTranslation.Dock = DockStyle.Fill;
            this.tableLayoutPanelReferenceTranslation.Location = new Point(0, 0);
            this.tableLayoutPanelReferenceTranslation.Name = "tableLayoutPanelReferenceTranslation";
            this.tableLayoutPanelReferenceTranslation.RowCount = 1;
            this.tableLayoutPanelReferenceTranslation.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelReferenceTranslation.RowStyles.Add(new RowStyle(SizeType.Absolute, 339F));
            this.tableLayoutPanelReferenceTranslation.Size = new Size(1235, 339);
            this.tableLayoutPanelReferenceTranslation.TabIndex = 0;
            //
            // groupBoxReference
            //
            this.groupBoxReference.AutoSize = true;
            this.groupBoxReference.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.groupBoxReference.Controls.Add(this.tableLayoutPanelReference);
            this.groupBoxReference.Dock = DockStyle.Fill;
            this.groupBoxReference.Location = new Point(3, 3);
            this.groupBoxReference.Name = "groupBoxReference";
            this.groupBoxReference.Size = new Size(611, 333);
            this.groupBoxReference.TabIndex = 0;
            this.groupBoxReference.TabStop = false;
            this.groupBoxReference.Text = "Reference";
            //
            // tableLayoutPanelReference
            //
            this.tableLayoutPanelReference.AutoSize = true;
            this.tableLayoutPanelReference.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelReference.ColumnCount = 2;
            this.tableLayoutPanelReference.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelReference.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelReference.Controls.Add(this.textBoxMsgId, 1, 0);
            this.tableLayoutPanelReference.Controls.Add(this.textBoxMsgCtxt, 1, 1);
            this.tableLayoutPanelReference.Controls.Add(this.labelId, 0, 0);
            this.tableLayoutPanelReference.Controls.Add(this.labelMsgCtxt, 0, 1);
            this.tableLayoutPanelReference.Dock = DockStyle.Fill;
            this.tableLayoutPanelReference.Location = new Point(3, 18);
            this.tableLayoutPanelReference.Name = "tableLayoutPanelReference";
            this.tableLayoutPanelReference.RowCount = 2;
            this.tableLayoutPanelReference.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelReference.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelReference.Size = new Size(605, 312);
            this.tableLayoutPanelReference.TabIndex = 1;
            //
            // textBoxMsgId
            //
            this.textBoxMsgId.Dock = DockStyle.Fill;
            this.textBoxMsgId.Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMsgId.Location = new Point(56, 3);
            this.textBoxMsgId.Name = "textBoxMsgId";
            this.textBoxMsgId.ReadOnly = true;
            this.textBoxMsgId.ShowControlChars = false;
            this.textBoxMsgId.Size = new Size(546, 285);
            this.textBoxMsgId.TabIndex = 3;
            this.textBoxMsgId.Text = "";
            //
            // textBoxMsgCtxt
            //
            this.textBoxMsgCtxt.Dock = DockStyle.Fill;
            this.textBoxMsgCtxt.Location = new Point(56, 294);
            this.textBoxMsgCtxt.Name = "textBoxMsgCtxt";
            this.textBoxMsgCtxt.ReadOnly = true;
            this.textBoxMsgCtxt.Size = new Size(546, 22);
            this.textBoxMsgCtxt.TabIndex = 2;
            //
            // labelId
            //
            this.labelId.AutoSize = true;
            this.labelId.Dock = DockStyle.Fill;
            this.labelId.Location = new Point(3, 0);
            this.labelId.Name = "labelId";
            this.labelId.Size = new Size(47, 291);
            this.labelId.TabIndex = 1;
            this.labelId.Text = "ID";
            this.labelId.TextAlign = ContentAlignment.MiddleRight;
            //
            // labelMsgCtxt
            //
            this.labelMsgCtxt.AutoSize = true;
            this.labelMsgCtxt.Dock = DockStyle.Fill;
            this.labelMsgCtxt.Location = new Point(3, 291);
            this.labelMsgCtxt.Name = "labelMsgCtxt";
            this.labelMsgCtxt.Size = new Size(47, 28);
            this.labelMsgCtxt.TabIndex = 0;
            this.labelMsgCtxt.Text = "Context";
            this.labelMsgCtxt.TextAlign = ContentAlignment.MiddleRight;
            //
            // groupBoxTranslation
            //
            this.groupBoxTranslation.AutoSize = true;
            this.groupBoxTranslation.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.groupBoxTranslation.Controls.Add(this.textBoxTranslation);
            this.groupBoxTranslation.Dock = DockStyle.Fill;
            this.groupBoxTranslation.Location = new Point(620, 3);
            this.groupBoxTranslation.Name = "groupBoxTranslation";
            this.groupBoxTranslation.Size = new Size(612, 333);
            this.groupBoxTranslation.TabIndex = 1;
            this.groupBoxTranslation.TabStop = false;
            this.groupBoxTranslation.Text = "Translation";
            //
            // textBoxTranslation
            //
            this.textBoxTranslation.Dock = DockStyle.Fill;
            this.textBoxTranslation.Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxTranslation.Location = new Point(3, 18);
            this.textBoxTranslation.Name = "textBoxTranslation";
            this.textBoxTranslation.ShowControlChars = false;
            this.textBoxTranslation.Size = new Size(606, 312);
            this.textBoxTranslation.TabIndex = 1;
            this.textBoxTranslation.Text = "";
            this.textBoxTranslation.TextChanged += new EventHandler(this.textBoxTranslation_TextChanged);
            //
            // dataGridViewTranslations
            //
            this.dataGridViewTranslations.AllowUserToAddRows = false;
            this.dataGridViewTranslations.AllowUserToDeleteRows = false;
            this.dataGridViewTranslations.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = Color.WhiteSmoke;
            this.dataGridViewTranslations.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            this.dataGridViewTranslations.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewTranslations.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTranslations.Columns.AddRange(new DataGridViewColumn[] {
            this.Reference,
            this.Translation});
            this.dataGridViewTranslations.Dock = DockStyle.Fill;
            this.dataGridViewTranslations.GridColor = SystemColors.ControlLight;
            this.dataGridViewTranslations.Location = new Point(0, 0);
            this.dataGridViewTranslations.MultiSelect = false;
            this.dataGridViewTranslations.Name = "dataGridViewTranslations";
            this.dataGridViewTranslations.ReadOnly = true;
            this.dataGridViewTranslations.RowHeadersVisible = false;
            this.dataGridViewTranslations.ScrollBars = ScrollBars.Vertical;
            this.dataGridViewTranslations.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTranslations.Size = new Size(1235, 342);
            this.dataGridViewTranslations.TabIndex = 2;
            this.dataGridViewTranslations.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridViewTranslations_CellFormatting);
            this.dataGridViewTranslations.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.dataGridViewTranslations_ColumnWidthChanged);
            this.dataGridViewTranslations.SelectionChanged += new EventHandler(this.dataGridViewTranslations_SelectionChanged);
            //
            // Reference
            //
            this.Reference.HeaderText = "Reference";
            this.Reference.Name = "Reference";
            this.Reference.ReadOnly = true;
            //
            // Translation
            //
            this.Translation.HeaderText = "Translation";
            this.Translation.Name = "Translation";
            this.Translation.ReadOnly = true;
            //
            // statusStrip
            //
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabelUntranslatedStrings,
            this.toolStripStatusLabelUntranslatedStringsValue});
            this.statusStrip.Location = new Point(0, 761);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new Size(1235, 24);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            //
            // toolStripStatusLabelUntranslatedStrings
            //
            this.toolStripStatusLabelUntranslatedStrings.BorderSides = ((ToolStripStatusLabelBorderSides)(((ToolStripStatusLabelBorderSides.Left | ToolStripStatusLabelBorderSides.Top)
            | ToolStripStatusLabelBorderSides.Bottom)));
            this.toolStripStatusLabelUntranslatedStrings.BorderStyle = Border3DStyle.SunkenInner;
            this.toolStripStatusLabelUntranslatedStrings.Name = "toolStripStatusLabelUntranslatedStrings";
            this.toolStripStatusLabelUntranslatedStrings.Size = new Size(119, 19);
            this.toolStripStatusLabelUntranslatedStrings.Text = "Untranslated strings:";
            //
            // toolStripStatusLabelUntranslatedStringsValue
            //
            this.toolStripStatusLabelUntranslatedStringsValue.BorderSides = ((ToolStripStatusLabelBorderSides)(((ToolStripStatusLabelBorderSides.Top | ToolStripStatusLabelBorderSides.Right)
            | ToolStripStatusLabelBorderSides.Bottom)));
            this.toolStripStatusLabelUntranslatedStringsValue.BorderStyle = Border3DStyle.SunkenInner;
            this.toolStripStatusLabelUntranslatedStringsValue.Name = "toolStripStatusLabelUntranslatedStringsValue";
            this.toolStripStatusLabelUntranslatedStringsValue.Size = new Size(46, 19);
            this.toolStripStatusLabelUntranslatedStringsValue.Text = "0 / 100";
            //
            // toolStrip
            //
            this.toolStrip.AutoWrapText = true;
            this.toolStrip.EqualButtonSize = true;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new Size(24, 24);
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonPrevious,
            this.toolStripButtonNext,
            this.toolStripButtonSave,
            this.toolStripButtonEMail,
            this.toolStripButtonControlChars});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(1235, 76);
            this.toolStrip.TabIndex = 2;
            this.toolStrip.Text = "toolStrip";
            //
            // toolStripButtonPrevious
            //
            this.toolStripButtonPrevious.Image = global::com.priroza.udpconfigc.Properties.Resources.previous_32x32;
            this.toolStripButtonPrevious.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonPrevious.Name = "toolStripButtonPrevious";
            this.toolStripButtonPrevious.Size = new Size(77, 73);
            this.toolStripButtonPrevious.Text = "Previous\nuntranslated\n";
            this.toolStripButtonPrevious.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolStripButtonPrevious.Click += new EventHandler(this.toolStripButtonPrevious_Click);
            //
            // toolStripButtonNext
            //
            this.toolStripButtonNext.Image = global::com.priroza.udpconfigc.Properties.Resources.next_32x32;
            this.toolStripButtonNext.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonNext.Name = "toolStripButtonNext";
            this.toolStripButtonNext.Size = new Size(77, 73);
            this.toolStripButtonNext.Text = "Next\nuntranslated\n";
            this.toolStripButtonNext.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolStripButtonNext.Click += new EventHandler(this.toolStripButtonNext_Click);
            //
            // toolStripButtonSave
            //
            this.toolStripButtonSave.Image = global::com.priroza.udpconfigc.Properties.Resources.document_save_32x32;
            this.toolStripButtonSave.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Size = new Size(35, 73);
            this.toolStripButtonSave.Text = "Save\n\n";
            this.toolStripButtonSave.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolStripButtonSave.Click += new EventHandler(this.toolStripButtonSave_Click);
            //
            // toolStripButtonEMail
            //
            this.toolStripButtonEMail.Image = global::com.priroza.udpconfigc.Properties.Resources.mail_send_32x32;
            this.toolStripButtonEMail.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonEMail.Name = "toolStripButtonEMail";
            this.toolStripButtonEMail.Size = new Size(45, 73);
            this.toolStripButtonEMail.Text = "E-mail\n\n";
            this.toolStripButtonEMail.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolStripButtonEMail.Click += new EventHandler(this.toolStripButtonEMail_Click);
            //
            // toolStripButtonControlChars
            //
            this.toolStripButtonControlChars.CheckOnClick = true;
            this.toolStripButtonControlChars.Image = global::com.priroza.udpconfigc.Properties.Resources.control_chars_32x32;
            this.toolStripButtonControlChars.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonControlChars.Name = "toolStripButtonControlChars";
            this.toolStripButtonControlChars.Size = new Size(51, 73);
            this.toolStripButtonControlChars.Text = "Show\nControl\nChars";
            this.toolStripButtonControlChars.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolStripButtonControlChars.CheckedChanged += new EventHandler(this.toolStripButtonControlChars_CheckedChanged);
            //
            // splitContainerDialog
            //
            this.splitContainerDialog.Dock = DockStyle.Fill;
            this.splitContainerDialog.Location = new Point(0, 76);
            this.splitContainerDialog.Name = "splitContainerDialog";
            this.splitContainerDialog.Orientation = Orientation.Horizontal;
            this.splitContainerDialog.Panel1.Controls.Add(this.dataGridViewTranslations);
            this.splitContainerDialog.Panel2.Controls.Add(this.tableLayoutPanelReferenceTranslation);
            this.splitContainerDialog.Size = new Size(1235, 685);
            this.splitContainerDialog.SplitterDistance = 342;
            this.splitContainerDialog.TabIndex = 3;
            //
            // PoEditForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1235, 785);
            this.Controls.Add(this.splitContainerDialog);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Name = "PoEditForm";
            this.Text = "PoEditForm";
            this.FormClosing += new FormClosingEventHandler(this.PoEditForm_FormClosing);
            this.Load += new EventHandler(this.PoEditForm_Load);
            this.tableLayoutPanelReferenceTranslation.ResumeLayout(false);
            this.tableLayoutPanelReferenceTranslation.PerformLayout();
            this.groupBoxReference.ResumeLayout(false);
            this.groupBoxReference.PerformLayout();
            this.tableLayoutPanelReference.ResumeLayout(false);
            this.tableLayoutPanelReference.PerformLayout();
            this.groupBoxTranslation.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridViewTranslations)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainerDialog.Panel1.ResumeLayout(false);
            this.splitContainerDialog.Panel2.ResumeLayout(false);
            this.splitContainerDialog.Panel2.PerformLayout();
            this.splitContainerDialog.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
