using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    /// <summary>
    /// The jobs of the main window, run in the program as Program.Main starts it, with the
    /// udpconfc stand-in finding its devices on 127.0.0.0/8.
    /// </summary>
    public class AppTests
    {
        const string Device2 = "SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret";
        const string Device3 = "SN0003 eth0 127.0.0.3 255.0.0.0 127.0.0.1 secret";

        [Fact]
        public void Start_ShowsTheMainWindowAndSeedsTheHostListWithLocalhost()
        {
            Ui.Devices();
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Assert.Equal("Appliance Finder", app.Form.Text);
                    Assert.NotNull(app.Row("localhost"));
                    // App() with no hosts is expected to add localhost both as a row and as a host
                    // element in the hosts file, whereas App("") in Scan_StartsWithAnEmptyHostList
                    // starts from an empty host list.
                    Assert.Contains("<host name=\"localhost\" />", File.ReadAllText(Ui.HostsFile));
                }
            });
        }

        [Fact]
        public void Scan_ShowsDevicesWithSerialsAndStatesAndRepeats()
        {
            string devices = Ui.Devices(Device2);
            Ui.Run(delegate
            {
                using (App app = new App("127.0.0.3"))
                {
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.2)") != null, "the scanned device");
                    Ui.WaitFor(() => ((IConfigItem)app.Row("127.0.0.3").Tag).OperationState == ConfigItemOperationState.Failure, "the host not found");
                    Assert.Equal(ConfigItemOperationState.Operational, ((IConfigItem)app.Row("SN0002 (127.0.0.2)").Tag).OperationState);

                    // The next round finds the device that was switched on meanwhile, under the
                    // manually added host, with no second row for its address.
                    File.AppendAllLines(devices, new[] { Device3 });
                    Ui.WaitFor(() => app.Row("SN0003 (127.0.0.3)") != null, "the device of the next round");
                    Assert.Null(app.Row("127.0.0.3"));
                }
            });
        }

        [Fact]
        public void Scan_StartsWithAnEmptyHostList()
        {
            Ui.Devices(Device2);
            Ui.Run(delegate
            {
                using (App app = new App(""))
                {
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.2)") != null, "the scanned device");
                }
            });
        }

        [Fact]
        public void Scan_DropsTheStaleEntryOfADeviceThatMovedToAManualHost()
        {
            string devices = Ui.Devices("SN0002 eth0 127.0.0.4 255.0.0.0 127.0.0.1 secret");
            Ui.Run(delegate
            {
                using (App app = new App("127.0.0.2"))
                {
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.4)") != null, "the device at its first address");
                    File.WriteAllLines(devices, new[] { Device2 });
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.2)") != null, "the device at the manual host");
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.4)") == null, "the stale entry to go");
                }
            });
        }

        [Fact]
        public void AddHost_EnterAddsIt_EscapeAndEmptyAddNothing()
        {
            Ui.Devices(Device2);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.2)") != null, "the scanned device");
                    HostConfigItem device = (HostConfigItem)app.Row("SN0002 (127.0.0.2)").Tag;
                    TextBox edit = Ui.Find<TextBox>(app.Form, "textBoxEdit");
                    foreach (Keys key in new[] { Keys.Escape, Keys.Enter })
                    {
                        app.List.ButtonAdd.PerformClick();
                        Assert.True(edit.Visible);
                        edit.Text = key == Keys.Escape ? "127.0.0.8" : "";
                        Ui.Press(edit, key);
                        Assert.False(edit.Visible);
                    }
                    foreach (string host in new[] { "127.0.0.7", "127.0.0.2" })
                    {
                        app.List.ButtonAdd.PerformClick();
                        edit.Text = host;
                        Ui.Press(edit, Keys.Enter);
                    }
                    Ui.WaitFor(() => app.Row("127.0.0.7") != null, "the new host");

                    // The address of a scanned device keeps its serial.
                    Assert.Equal("SN0002", device.HostNameOrSerial);
                    // IndentCount 0 keeps the top-level rows and leaves out sub-rows such as
                    // Network Settings, and sorting makes the check independent of list order.
                    Assert.Equal(new[] { "127.0.0.7", "localhost", "SN0002 (127.0.0.2)" }, app.List.Items.Cast<ListViewItem>().Where(i => i.IndentCount == 0).Select(i => i.Text).OrderBy(t => t));
                    Assert.Contains("127.0.0.7", File.ReadAllText(Ui.HostsFile));
                    Assert.Contains("127.0.0.2", File.ReadAllText(Ui.HostsFile));
                    Assert.DoesNotContain("127.0.0.8", File.ReadAllText(Ui.HostsFile));
                }
            });
        }

        [Fact]
        public void RemoveHost_TakesItsItemsAndPageAlong()
        {
            Ui.Devices();
            Ui.Run(delegate
            {
                using (App app = new App("localhost", "127.0.0.7"))
                {
                    Ui.WaitFor(() => ((IConfigItem)app.Row("127.0.0.7").Tag).OperationState == ConfigItemOperationState.Failure, "the scan to miss the host");
                    app.SubRow("127.0.0.7", ConfigItemType.NetworkSettings).Selected = true;
                    Ui.WaitFor(() => app.Title == "127.0.0.7 Network Settings", "the network page");
                    app.Row("127.0.0.7").Selected = true;
                    Ui.WaitFor(() => app.Title == "Host: 127.0.0.7", "the host page");
                    Assert.True(app.List.ButtonRemove.Enabled);

                    // The removed pages ask the device for nothing more.
                    List<string> texts = new List<string>();
                    // texts receives the text of each answered message box, as the network
                    // settings fact shows, so a list still empty after the removal and the pause
                    // means no page reported a failed request.
                    Ui.AnswerMessageBox("OK", texts);
                    app.List.ButtonRemove.PerformClick();
                    Ui.WaitFor(() => app.Row("127.0.0.7") == null, "the host to leave");
                    Ui.Pump(2000);
                    Assert.Empty(texts);

                    // Only localhost and its sub-row remain, and the title falls back to the plain
                    // window title.
                    Assert.Equal(new[] { "localhost", "Network Settings" }, app.List.Items.Cast<ListViewItem>().Select(i => i.Text));
                    Assert.Empty(app.Views.MainView.ConfigControlPanel.Controls.OfType<HostConfigView>());
                    Assert.Empty(app.Views.MainView.ConfigControlPanel.Controls.OfType<NetworkConfigView>());
                    Assert.Equal("Appliance Finder", app.Title);
                    Assert.DoesNotContain("127.0.0.7", File.ReadAllText(Ui.HostsFile));
                }
            });
        }

        [Fact]
        public void Reachability_Port80SetsTheNetworkState_Port20000AddsCallRecording()
        {
            Ui.Devices();
            using (Listener.On("127.0.0.5", 80))
            using (Listener.On("127.0.0.5", 20000))
            {
                Ui.Run(delegate
                {
                    using (App app = new App("127.0.0.5", "127.0.0.6"))
                    {
                        Ui.WaitFor(() => app.SubRow("127.0.0.5", ConfigItemType.CallRecording) != null, "the call recording item");
                        Ui.WaitFor(() => State(app.SubRow("127.0.0.5", ConfigItemType.NetworkSettings)) == ConfigItemOperationState.Operational, "port 80 to answer");
                        Ui.WaitFor(() => State(app.SubRow("127.0.0.6", ConfigItemType.NetworkSettings)) == ConfigItemOperationState.Failure, "port 80 to be refused");
                        Assert.Null(app.SubRow("127.0.0.6", ConfigItemType.CallRecording));
                    }
                });
            }
        }

        static ConfigItemOperationState State(ListViewItem row)
        {
            // A missing row maps to Max, which never equals the Operational or Failure the waits
            // look for, so a row not yet shown counts as not ready instead of throwing on a null
            // Tag.
            return row == null ? ConfigItemOperationState.Max : ((IConfigItem)row.Tag).OperationState;
        }

        [Fact]
        public void HostPage_IsTitledWithTheHost()
        {
            Ui.Devices(Device2);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Ui.WaitFor(() => app.Row("SN0002 (127.0.0.2)") != null, "the scanned device");
                    app.Row("SN0002 (127.0.0.2)").Selected = true;
                    // The host page is titled with the address alone, though the row shows the
                    // serial as well.
                    Ui.WaitFor(() => app.Title == "Host: 127.0.0.2", "the host page");
                    Assert.NotNull(app.Page<HostConfigView>());
                }
            });
        }

        [Fact]
        public void NetworkSettingsPage_ShowsTheDeviceSettings_OrTellsWhyNot()
        {
            string devices = Ui.Devices(Device2, Device3);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Ui.WaitFor(() => app.SubRow("SN0003 (127.0.0.3)", ConfigItemType.NetworkSettings) != null, "the scanned devices");
                    app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Selected = true;
                    Ui.WaitFor(() => app.Title == "SN0002 Network Settings", "the network page");
                    NetworkConfigView page = app.Page<NetworkConfigView>();
                    // Invalid is expected to clear once the settings arrive; the address, mask and
                    // gateway must then match Device2's line.
                    Ui.WaitFor(() => !page.Invalid, "the settings");
                    Assert.Equal(IPAddress.Parse("127.0.0.2"), page.Eth0IpV4Address);
                    Assert.Equal(IPAddress.Parse("255.0.0.0"), page.Eth0IpV4Netmask);
                    Assert.Equal(IPAddress.Parse("127.0.0.1"), page.Eth0IpV4Gateway);
                    // No web service answers: the whole two-line status shows in its box.
                    GrowLabel status = Ui.Find<GrowLabel>(page, "labelStatus");
                    Ui.WaitFor(() => status.Text.StartsWith("The device answers on network requests"), "the status");
                    Ui.Pump(200);
                    Assert.True(status.Bottom <= status.Parent.Height && status.Parent.Bottom <= status.Parent.Parent.Height);

                    // A device that went away after the scan: the helper refuses the request.
                    File.WriteAllLines(devices, new[] { Device2 });
                    List<string> texts = new List<string>();
                    Ui.AnswerMessageBox("OK", texts);
                    app.SubRow("SN0003 (127.0.0.3)", ConfigItemType.NetworkSettings).Selected = true;
                    Ui.WaitFor(() => texts.Count == 1, "the error message");
                    Assert.Equal("Could not load network settings from device SN0003 (unknown device SN0003).", texts[0]);
                }
            });
        }

        [Fact]
        public void UnsavedChanges_NoKeepsThePage_YesDiscardsTheEdits()
        {
            Ui.Devices(Device2);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Ui.WaitFor(() => app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings) != null, "the scanned device");
                    app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Selected = true;
                    NetworkConfigView page = null;
                    Ui.WaitFor(() => (page = app.Page<NetworkConfigView>()) != null && !page.Invalid, "the settings");
                    Type(page, "ipAddressControlAddress", "240");

                    List<string> questions = new List<string>();
                    // Answering No must keep the network page and the edit. Answering Yes
                    // afterwards lets the host page open, and the page's address returns to
                    // 127.0.0.2.
                    Ui.AnswerMessageBox("No", questions);
                    app.Row("SN0002 (127.0.0.2)").Selected = true;
                    Ui.WaitFor(() => questions.Count == 1, "the question");
                    // The pause leaves time for a page change that must not happen to show before
                    // the title is checked.
                    Ui.Pump(500);
                    Assert.Equal("SN0002 Network Settings", app.Title);
                    Assert.Equal(IPAddress.Parse("240.0.0.2"), page.Eth0IpV4Address);

                    Ui.AnswerMessageBox("Yes", questions);
                    app.Row("SN0002 (127.0.0.2)").Selected = true;
                    Ui.WaitFor(() => app.Title == "Host: 127.0.0.2", "the host page");
                    Ui.WaitFor(() => IPAddress.Parse("127.0.0.2").Equals(page.Eth0IpV4Address), "the edit to be discarded");
                }
            });
        }

        /// <summary>Types into the first field of one of the page's address controls.</summary>
        internal static void Type(Control page, string control, string text)
        {
            // The first TextBox in the child order is taken as the first field; a control without
            // TextBox children makes First throw.
            Ui.Find<Control>(page, control).Controls.OfType<TextBox>().First().Text = text;
        }
    }

    /// <summary>A TCP listener on a loopback address that accepts and closes connections.</summary>
    sealed class Listener : IDisposable
    {
        readonly TcpListener listener;

        /// <summary>
        /// Start listens right away, so the port is open before On returns; an address and port
        /// already in use make the constructor throw.
        /// </summary>
        Listener(string address, int port)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Accept();
        }

        public static Listener On(string address, int port)
        {
            return new Listener(address, port);
        }

        void Accept()
        {
            // Each accepted client is closed at once and the next accept is started, so
            // connections keep being taken until Dispose stops the listener.
            listener.BeginAcceptTcpClient(result =>
            {
                try
                {
                    // After Stop, the pending callback's EndAcceptTcpClient throws
                    // ObjectDisposedException, which ends the accept chain quietly.
                    listener.EndAcceptTcpClient(result).Close();
                    Accept();
                }
                catch (ObjectDisposedException)
                {
                }
            }, null);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
