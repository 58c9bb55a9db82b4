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
        static readonly string UserCatalogs = Path.Combine(Constants.CompanyApplicationDataFolder, "po");

        [Fact]
        public void GermanCulture_ShowsGermanTexts()
        {
            Ui.Devices("SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret");
            Ui.Run(delegate
            {
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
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
            Ui.Devices();
            Ui.Run(delegate
            {
                try
                {
                    using (App app = new App())
                    {
                        app.Form.MainMenuStrip.Items.Cast<ToolStripItem>().Single().PerformClick();
                        Form tool = Application.OpenForms.OfType<PoEditForm>().Single();
                        Assert.Equal("Translation Tool", tool.Text);
                        DataGridView grid = Ui.Find<DataGridView>(tool, "dataGridViewTranslations");
                        Assert.Equal(File.ReadAllLines(Path.Combine(Constants.AssemblyFolder, "po", "en.po")).Count(l => l.StartsWith("msgid ")) - 1, grid.Rows.Count);

                        ComboBox translation = grid.Controls.OfType<ComboBox>().Last();
                        translation.SelectedItem = "Deutsch";
                        Assert.Equal("Übersetzungswerkzeug", tool.Text);
                        Assert.Equal("Übersetzungswerkzeug", grid.Rows.Cast<DataGridViewRow>().Single(r => ((L.Key)r.Cells[0].Value).MsgId == "Translation Tool").Cells[1].Value);

                        // Clear one German text, save, and find it again as untranslated.
                        grid.Rows[5].Selected = true;
                        grid.CurrentCell = grid.Rows[5].Cells[0];
                        string msgId = Ui.Find<ControlCharRichTextBox>(tool, "textBoxMsgId").Text;
                        Ui.Find<ControlCharRichTextBox>(tool, "textBoxTranslation").Text = "";
                        ToolStrip toolStrip = Ui.Find<ToolStrip>(tool, "toolStrip");
                        toolStrip.Items["toolStripButtonSave"].PerformClick();
                        Assert.Contains("msgid \"" + msgId + "\"\nmsgstr \"\"", File.ReadAllText(Path.Combine(UserCatalogs, "de.po")).Replace("\r\n", "\n"));

                        grid.Rows[0].Selected = true;
                        grid.CurrentCell = grid.Rows[0].Cells[0];
                        toolStrip.Items["toolStripButtonNext"].PerformClick();
                        Assert.Equal(5, grid.CurrentRow.Index);

                        toolStrip.Items["toolStripButtonControlChars"].PerformClick();
                        Assert.True(Ui.Find<ControlCharRichTextBox>(tool, "textBoxTranslation").ShowControlChars);

                        toolStrip.Items["toolStripButtonEMail"].PerformClick();
                        string message = Directory.GetDirectories(outbox).Single();
                        Assert.Contains("To: info@vendor.example", File.ReadAllText(Path.Combine(message, "message.txt")));
                        using (Package zip = Package.Open(Directory.GetFiles(message, "translations-*.zip").Single(), FileMode.Open, FileAccess.Read))
                        {
                            Assert.Equal(new[] { "/de.po" }, zip.GetParts().Select(p => p.Uri.ToString()));
                        }
                        tool.Close();
                    }
                }
                finally
                {
                    if (Directory.Exists(UserCatalogs))
                    {
                        Directory.Delete(UserCatalogs, true);
                    }
                    L.ReInit();
                }
            });
        }
    }
}
