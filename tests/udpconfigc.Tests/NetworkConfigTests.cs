/*
 * Drives the network settings page against the device list written by Ui.Devices, with the address
 * fields typed into as a user would. The tests cover the password-protected temporary change (a
 * wrong password and then the right one), reuse of the password within its lifetime, and refusal
 * of a bad netmask or address. They also cover a save to a vanished device that lets the scan go
 * on, the status label's height, locking when idle, and the browser launch. The helpers register
 * answers to the password dialog by form name before the action that opens it. The dialog can be
 * filled in directly, typed into over the selected text, or cancelled and recorded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Presenter;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    /// <summary>
    /// The network settings page of a device item that has no host above it, so that nothing
    /// probes the addresses it is given. 240.0.0.0/4 is reserved and never routed.
    /// </summary>
    public class NetworkConfigTests
    {
        /// <summary>
        /// One device line; the tests read its fields as serial, interface, address and netmask,
        /// and accept "secret" as the right password.
        /// </summary>
        const string Device = "SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret";

        /// <summary>Opens the item's page as the main presenter does on selection.</summary>
        static NetworkConfigView Open(App app, NetworkConfigItem item, out NetworkConfigPresenter presenter)
        {
            // Init is called before Activate, and the page is returned only once it is no longer
            // Invalid, that is, once its settings have been read.
            presenter = (NetworkConfigPresenter)new PresenterFactory(app.Views).CreateConfigPresenter(item);
            presenter.Init();
            presenter.Activate();
            NetworkConfigView page = app.Page<NetworkConfigView>();
            Ui.WaitFor(() => !page.Invalid, "the settings");
            return page;
        }

        static void AnswerPassword(string password)
        {
            Ui.Answer(form => form.Name == "PasswordDialog", form =>
            {
                Ui.Find<TextBox>(form, "textBoxPassword").Text = password;
                // Sets the text directly, whatever is focused or selected, then takes Enter.
                PressEnter(form);
            });
        }

        /// <summary>
        /// Types the password as keys do, over the selection of the focused control, and presses
        /// Enter; a dialog that is not ready for it is cancelled.
        /// </summary>
        static void TypePassword(string password)
        {
            Ui.Answer(form => form.Name == "PasswordDialog", form =>
            {
                TextBox box = form.ActiveControl as TextBox;
                // Passes only when the focused control is the text box with its whole text
                // selected; otherwise the dialog is cancelled, and the change the test waits for
                // never happens.
                if (box == null || box.SelectedText != box.Text)
                {
                    form.CancelButton.PerformClick();
                    return;
                }
                box.SelectedText = password;
                PressEnter(form);
            });
        }

        /// <summary>Enter, as the dialog takes it.</summary>
        static void PressEnter(Form form)
        {
            // Calls Form's non-public ProcessDialogKey, so Enter is handled as a real key press
            // would be by the form.
            typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Keys.Enter });
        }

        /// <summary>Records that the password dialog opened, and cancels it.</summary>
        static void CancelPassword(List<string> asked)
        {
            Ui.Answer(form => form.Name == "PasswordDialog", form =>
            {
                // Each time the dialog opens, its name is added to the list; the tests compare the
                // list to count how often it was shown.
                asked.Add(form.Name);
                form.CancelButton.PerformClick();
            });
        }

        [Fact]
        public void TemporaryChange_ChecksThePasswordThenSavesAndReadsBack()
        {
            string devices = Ui.Devices(Device);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    NetworkConfigPresenter presenter;
                    NetworkConfigView page = Open(app, new NetworkConfigItem("SN0002", new AgingPassword()), out presenter);
                    Assert.True(page.Locked);
                    Button change = Ui.Find<Button>(page, "buttonChange");
                    List<string> texts = new List<string>();
                    List<string> asked = new List<string>();

                    // A wrong password, then Cancel: the edit is discarded and the page stays usable.
                    AppTests.Type(page, "ipAddressControlAddress", "240");
                    // Queued answers, in order: the wrong password, OK to the error box, then
                    // Cancel on the dialog that opens again.
                    AnswerPassword("wrong");
                    Ui.AnswerMessageBox("OK", texts);
                    CancelPassword(asked);
                    change.PerformClick();
                    // After Cancel, the page reads the settings again, so the typed address is
                    // discarded.
                    Ui.WaitFor(() => !page.Processing && !page.Invalid, "the settings read again");
                    Assert.True(Ui.Find<Control>(page, "ipAddressControlAddress").Enabled);

                    // The dialog comes back after a wrong password, ready for the right one.
                    AppTests.Type(page, "ipAddressControlAddress", "240");
                    AnswerPassword("wrong");
                    Ui.AnswerMessageBox("OK", texts);
                    // Typing over the selection works only if the dialog came back with its text
                    // box focused and fully selected after the error.
                    TypePassword("secret");
                    change.PerformClick();
                    Ui.WaitFor(() => File.ReadAllText(devices).Contains("SN0002 eth0 240.0.0.2 255.0.0.0"), "the device to take the address");
                    Ui.WaitFor(() => !page.Processing && !page.Invalid, "the settings read back");
                    Assert.Equal(IPAddress.Parse("240.0.0.2"), page.Eth0IpV4Address);
                    Assert.False(page.Locked);

                    // A second change within the timeout needs no password.
                    CancelPassword(asked);
                    AppTests.Type(page, "ipAddressControlAddress", "241");
                    change.PerformClick();
                    Ui.WaitFor(() => File.ReadAllText(devices).Contains("SN0002 eth0 241.0.0.2 255.0.0.0"), "the second change");
                    Assert.Equal(new[] { "The password is not correct.", "The password is not correct." }, texts);
                    Assert.Equal(new[] { "PasswordDialog" }, asked);
                }
            });
        }

        [Fact]
        public void TemporaryChange_RefusesAnInvalidNetmaskOrAddress()
        {
            string devices = Ui.Devices(Device);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    NetworkConfigPresenter presenter;
                    NetworkConfigView page = Open(app, new NetworkConfigItem("SN0002", new AgingPassword()), out presenter);
                    List<string> texts = new List<string>();
                    AnswerPassword("secret");
                    Ui.AnswerMessageBox("OK", texts);
                    page.Eth0IpV4Netmask = IPAddress.Parse("255.0.255.0");
                    presenter.ChangeClicked();
                    Ui.WaitFor(() => texts.Count == 1, "the netmask to be refused");

                    Ui.AnswerMessageBox("OK", texts);
                    page.Eth0IpV4Netmask = IPAddress.Parse("255.0.0.0");
                    page.Eth0IpV4Address = IPAddress.Parse("127.0.0.9");
                    presenter.ChangeClicked();
                    Ui.WaitFor(() => texts.Count == 2, "the loopback address to be refused");

                    Assert.Equal(new[] { "255.0.255.0 is not a valid netmask.", "127.0.0.9 is not a valid IP v4 address for given netmask." }, texts);
                    Assert.True(Ui.Find<Control>(page, "ipAddressControlAddress").Enabled);
                    Assert.Contains(Device, File.ReadAllText(devices));
                }
            });
        }

        /// <summary>
        /// A device in the tree that is gone when its settings are saved: the scan that the save
        /// stopped goes on.
        /// </summary>
        [Fact]
        public void TemporaryChange_AFailedSaveLetsTheScanGoOn()
        {
            string devices = Ui.Devices(Device);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    Ui.WaitFor(() => app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings) != null, "the scanned device");
                    app.SubRow("SN0002 (127.0.0.2)", ConfigItemType.NetworkSettings).Selected = true;
                    NetworkConfigView page = null;
                    Ui.WaitFor(() => (page = app.Page<NetworkConfigView>()) != null && !page.Invalid, "the settings");
                    AnswerPassword("secret");
                    ((NetworkConfigPresenter)page.Presenter).UnlockClicked();

                    // Emptying the device list makes SN0002 unknown, so the save that follows
                    // fails.
                    File.WriteAllText(devices, "");
                    List<string> texts = new List<string>();
                    Ui.AnswerMessageBox("OK", texts);
                    AppTests.Type(page, "ipAddressControlAddress", "240");
                    Ui.Find<Button>(page, "buttonChange").PerformClick();
                    Ui.WaitFor(() => texts.Count == 1, "the save to fail");
                    Assert.Equal("Could not save network settings to device SN0002 (unknown device SN0002).", texts[0]);

                    // The new device shows up in the tree only if scanning resumes after the
                    // failed save.
                    File.WriteAllLines(devices, new[] { "SN0003 eth0 127.0.0.3 255.0.0.0 127.0.0.1 secret" });
                    Ui.WaitFor(() => app.Row("SN0003 (127.0.0.3)") != null, "the next scan");
                }
            });
        }

        /// <summary>The status label of the page wraps its text at its own width.</summary>
        [Fact]
        public void StatusLabel_TakesTheHeightOfItsTextAtItsOwnWidth()
        {
            Ui.Run(delegate
            {
                Form form = new Form();
                form.ClientSize = new Size(400, 300);
                GrowLabel label = new GrowLabel();
                label.Width = 100;
                form.Controls.Add(label);
                form.Show();
                label.Text = "The device answers on network requests, but no web service is running on the device.";
                // The expected height is the text measured with word wrap at the label's width of
                // 100 and no height limit.
                Assert.Equal(TextRenderer.MeasureText(label.Text, label.Font, new Size(100, int.MaxValue), TextFormatFlags.WordBreak).Height, label.Height);
            });
        }

        [Fact]
        public void Password_IsForgottenWhenIdleAndThePageLocks()
        {
            Ui.Devices(Device);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    // The password is forgotten once it has been idle for 500 ms.
                    AgingPassword password = new AgingPassword(TimeSpan.FromMilliseconds(500));
                    NetworkConfigPresenter presenter;
                    NetworkConfigView page = Open(app, new NetworkConfigItem("SN0002", password), out presenter);
                    AnswerPassword("secret");
                    presenter.UnlockClicked();
                    Assert.False(page.Locked);

                    // Once the page locks, the stored password must be null.
                    Ui.WaitFor(() => page.Locked, "the page to lock", 5);
                    Assert.Null(password.Password);

                    // The next change asks for the password again.
                    List<string> asked = new List<string>();
                    CancelPassword(asked);
                    page.Eth0IpV4Address = IPAddress.Parse("240.0.0.2");
                    presenter.ChangeClicked();
                    // The dialog opens within ChangeClicked itself, since asked is checked
                    // straight after the call.
                    Assert.Equal(new[] { "PasswordDialog" }, asked);
                }
            });
        }

        [Fact]
        public void LaunchBrowser_OpensTheDevicePage()
        {
            Ui.Devices(Device);
            Ui.Run(delegate
            {
                using (App app = new App())
                {
                    NetworkConfigPresenter presenter;
                    NetworkConfigItem item = new NetworkConfigItem("SN0002", new AgingPassword());
                    NetworkConfigView page = Open(app, item, out presenter);
                    // Mono cannot open a URL through Process.Start: the path reaches it and stops there.
                    Assert.Throws<Win32Exception>(() => presenter.LaunchBrowserClicked());

                    // A state that changes after the page is gone has no page to update.
                    page.Dispose();
                    // The state changes after the page has been disposed, and the test passes only
                    // if that throws nothing.
                    item.OperationState = ConfigItemOperationState.Operational;
                }
            });
        }
    }
}
