/*
 * Exercises DnsConfigControl on a form of its own. Servers enter the list either through the
 * Servers collection or through the "+" button and its inline address editor. Enter keeps a typed
 * address, while Escape or an empty entry adds nothing. Removing a row leaves the next row
 * selected, and the add button turns off once ten servers are present.
 */
using System.Linq;
using System.Net;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    public class DnsConfigControlTests
    {
        [Fact]
        public void Servers_AreAddedEditedAndRemovedInTheList()
        {
            Ui.Run(delegate
            {
                Form form = new Form();
                DnsConfigControl dns = new DnsConfigControl();
                form.Controls.Add(dns);
                form.Show();
                EditableListView list = Ui.Find<EditableListView>(dns, "listViewServers");
                Control editor = Ui.Find<Control>(dns, "iacServer");

                // Adding to the Servers collection shows up in the list without any button click.
                dns.Servers.Add(IPAddress.Parse("127.0.0.53"));
                list.ButtonAdd.PerformClick();
                Assert.True(editor.Visible);
                editor.Text = "127.0.0.54";
                // Enter in the editor's last text box commits 127.0.0.54.
                Ui.Press(editor.Controls.OfType<TextBox>().Last(), Keys.Enter);
                list.ButtonAdd.PerformClick();
                editor.Text = "127.0.0.55";
                Ui.Press(editor.Controls.OfType<TextBox>().First(), Keys.Escape);
                list.ButtonAdd.PerformClick();
                editor.Text = "";
                // Enter on an empty editor adds no row, so the count stays at 2.
                Ui.Press(editor.Controls.OfType<TextBox>().First(), Keys.Enter);
                Assert.Equal(2, list.Items.Count);
                Assert.Equal(new[] { "127.0.0.53", "127.0.0.54" }, dns.Servers.Select(s => s.ToString()));

                list.Items[0].Selected = true;
                list.ButtonRemove.PerformClick();
                Assert.Equal(new[] { "127.0.0.54" }, dns.Servers.Select(s => s.ToString()));
                // After the first row is removed, the remaining row moves to index 0 and keeps the
                // selection.
                Assert.True(list.Items[0].Selected);

                // At most ten servers: "+" is off at the tenth.
                for (int i = 1; i < 10; i++)
                {
                    dns.Servers.Add(IPAddress.Parse("127.0.1." + i));
                }
                Assert.False(list.ButtonAdd.Enabled);
            });
        }
    }
}
