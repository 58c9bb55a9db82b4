/*
 * Checks the translation catalogs. Under the de-DE UI culture, the window, the tree, the page
 * title and the page's controls must show German texts. The translation tool is opened from the
 * only menu item. It lists the msgids of the installed en.po, switches the program's language
 * along with its own, and saves edited copies into the user's folder. It keeps edits after a
 * failed write, counts and finds untranslated rows, and mails the edited catalog as a zip. Each
 * test restores its culture or deletes the user copies, then calls L.ReInit in a finally block so
 * later tests start from the installed catalogs.
 */
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    /// <summary>
    /// The catalogs as installed beside the program, and the user's edited copies in the
    /// application data folder.
    /// </summary>
    public class LocalizationTests
    {
        /// <summary>
        /// The folder where the tool saves the user's edited catalogs; the second test deletes it
        /// when it finishes.
        /// </summary>
        static readonly string UserCatalogs = Path.Combine(Constants.CompanyApplicationDataFolder, "po");

        [Fact]
        public void GermanCulture_ShowsGermanTexts()
        {
            Ui.Devices("SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret");
            Ui.Run(delegate
            {
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                // The culture is set before App is created, so the window is built with German
                // texts.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                try
                {
                    using (App app = new App())
                    {
                        Assert.Equal("Geräte-Finder", app.Form.Text);
                        Ui.WaitFor(() => app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings) != null, "the scanned device");
                        Assert.Equal("Netzwerkeinstellungen", app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Text);
                        app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Selected = true;
                        Ui.WaitFor(() => app.Title == "Netzwerkeinstellungen von SN0002", "the network page");
                        Assert.Equal("Aktuelle IP-Konfiguration", Ui.Find<GroupBox>(app.Form, "groupBoxIp").Text);
                        Assert.Equal("Temporär ändern", Ui.Find<Button>(app.Form, "buttonChange").Text);
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = culture;
                    // Runs after the original culture is back, so the catalogs are set up again
                    // for it.
                    L.ReInit();
                }
            });
        }

        [Fact]
        public void TranslationTool_EditsSavesFindsUntranslatedAndMailsTheFiles()
        {
            string outbox = Path.GetFullPath(Path.Combine("test-home", "outbox-translations"));
            if (Directory.Exists(outbox))
            {
                Directory.Delete(outbox, true);
            }
            System.Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            Ui.Devices("SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret");
            Ui.Run(delegate
            {
                try
                {
                    using (App app = new App())
                    {
                        Ui.WaitFor(() => app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings) != null, "the scanned device");
                        app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Selected = true;
                        // The menu strip must hold exactly one item, the one that opens the tool;
                        // Single throws otherwise.
                        app.Form.MainMenuStrip.Items.Cast<ToolStripItem>().Single().PerformClick();
                        Form tool = Application.OpenForms.OfType<PoEditForm>().Single();
                        Assert.Equal("Translation Tool", tool.Text);
                        DataGridView grid = Ui.Find<DataGridView>(tool, "dataGridViewTranslations");
                        // The grid shows one row fewer than en.po has msgid lines; for example, 41
                        // msgid lines give 40 rows.
                        Assert.Equal(File.ReadAllLines(Path.Combine(Constants.AssemblyFolder, "po", "en.po")).Count(l => l.StartsWith("msgid ")) - 1, grid.Rows.Count);

                        // The language chosen for the translations is the program's too.
                        ComboBox translation = grid.Controls.OfType<ComboBox>().Last();
                        // Choosing Deutsch in the grid's last ComboBox retitles both the tool and
                        // the main window.
                        translation.SelectedItem = "Deutsch";
                        Assert.Equal("Übersetzungswerkzeug", tool.Text);
                        Assert.Equal("Netzwerkeinstellungen von SN0002", app.Title);
                        Assert.Equal("Übersetzungswerkzeug", grid.Rows.Cast<DataGridViewRow>().Single(r => ((L.Key)r.Cells[0].Value).MsgId == "Translation Tool").Cells[1].Value);

                        // Clear two German texts, save, count them and find one again as untranslated.
                        ControlCharRichTextBox translationBox = Ui.Find<ControlCharRichTextBox>(tool, "textBoxTranslation");
                        ToolStripItem counter = Ui.Find<StatusStrip>(tool, "statusStrip").Items["toolStripStatusLabelUntranslatedStringsValue"];
                        string msgId = null;
                        // Rows 0 and 5 are cleared; msgId ends up holding row 5's text, which is
                        // then looked for in the saved file.
                        foreach (int row in new[] { 0, 5 })
                        {
                            grid.Rows[row].Selected = true;
                            grid.CurrentCell = grid.Rows[row].Cells[0];
                            msgId = Ui.Find<ControlCharRichTextBox>(tool, "textBoxMsgId").Text;
                            translationBox.Text = "";
                        }
                        // A path with backslashes is read back as it was written.
                        grid.Rows[1].Selected = true;
                        grid.CurrentCell = grid.Rows[1].Cells[0];
                        // After the save, the cell must read exactly C:\new, so the backslash has
                        // to survive being written to and read back from the file.
                        translationBox.Text = @"C:\new";

                        // A file that cannot be written keeps the edits for the next save.
                        ToolStrip toolStrip = Ui.Find<ToolStrip>(tool, "toolStrip");
                        // A directory named de.po.new stops the save from writing that file; the
                        // error box is answered Ignore, and the save button staying enabled shows
                        // the edits are still pending.
                        Directory.CreateDirectory(Path.Combine(UserCatalogs, "de.po.new"));
                        Ui.AnswerMessageBox("Ignore");
                        toolStrip.Items["toolStripButtonSave"].PerformClick();
                        Assert.True(toolStrip.Items["toolStripButtonSave"].Enabled);
                        // With the directory gone, the next save can write the file.
                        Directory.Delete(Path.Combine(UserCatalogs, "de.po.new"));

                        toolStrip.Items["toolStripButtonSave"].PerformClick();
                        // Line endings are normalised, so the check passes whether the file uses
                        // CRLF or LF; a cleared text is saved as an empty msgstr.
                        Assert.Contains("msgid \"" + msgId + "\"\nmsgstr \"\"", File.ReadAllText(Path.Combine(UserCatalogs, "de.po")).Replace("\r\n", "\n"));
                        // The counter reads untranslated/total: the two cleared rows give "2/"
                        // followed by the row count.
                        Assert.Equal("2/" + grid.Rows.Count, counter.Text);
                        Assert.Equal(@"C:\new", grid.Rows[1].Cells[1].Value);

                        grid.Rows[0].Selected = true;
                        grid.CurrentCell = grid.Rows[0].Cells[0];
                        // Next starts from row 0 and skips past the current row, even though it is
                        // untranslated too, landing on the other cleared row, 5.
                        toolStrip.Items["toolStripButtonNext"].PerformClick();
                        Assert.Equal(5, grid.CurrentRow.Index);

                        toolStrip.Items["toolStripButtonEMail"].PerformClick();
                        string message = Directory.GetDirectories(outbox).Single();
                        Assert.Contains("To: info@vendor.example", File.ReadAllText(Path.Combine(message, "message.txt")));
                        // The zip is opened as a System.IO.Packaging package, and its only part
                        // must be the edited German catalog.
                        using (Package zip = Package.Open(Directory.GetFiles(message, "translations-*.zip").Single(), FileMode.Open, FileAccess.Read))
                        {
                            Assert.Equal(new[] { "/de.po" }, zip.GetParts().Select(p => p.Uri.ToString()));
                        }

                        // Control characters shown: a click and typing keep the marks in place.
                        toolStrip.Items["toolStripButtonControlChars"].PerformClick();
                        Assert.True(translationBox.ShowControlChars);
                        // With marks shown, a space appears as "·" plus a zero-width space, and a
                        // newline as "¶" before the break, while Text still returns the plain
                        // string.
                        translationBox.SelectedText = "a b\nc";
                        translationBox.SelectionStart = 2;
                        Assert.Equal(3, translationBox.SelectionStart);
                        Assert.Equal(new[] { "a·\u200Bb¶", "c" }, translationBox.Lines);
                        Assert.Equal("a b\nc", translationBox.Text);
                        // Nor does the cursor stop inside the mark of a final newline.
                        translationBox.Text = "a b\n";
                        translationBox.SelectionStart = 0;
                        translationBox.SelectionStart = 5;
                        Assert.Equal(6, translationBox.SelectionStart);

                        // English has no msgstr of its own: every row counts.
                        translation.SelectedItem = "English";
                        // With English chosen, every row counts as untranslated, for example
                        // "40/40".
                        Assert.Equal(grid.Rows.Count + "/" + grid.Rows.Count, counter.Text);
                        // Closing the tool asks a question, which is answered Yes ahead of time.
                        Ui.AnswerMessageBox("Yes");
                        tool.Close();
                    }
                }
                finally
                {
                    if (Directory.Exists(UserCatalogs))
                    {
                        // Deletes the user copies so that later runs read the installed catalogs
                        // again.
                        Directory.Delete(UserCatalogs, true);
                    }
                    L.ReInit();
                }
            });
        }
    }
}
