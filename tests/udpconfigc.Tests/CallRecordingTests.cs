using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.View.WinForms;
using Microsoft.Win32;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    public class CallRecordingTests
    {
        /// <summary>
        /// Registry path under HKLM; the test creates it and then deletes it with its whole tree.
        /// </summary>
        const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\EyeSDN";

        /// <summary>A tool of the recording software that notes each start with its arguments.</summary>
        static void Tool(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            // Appends "name args" to started.txt next to the script, then sleeps 5 seconds so the
            // process is still running when the button is clicked again.
            File.WriteAllText(path, "#!/bin/sh\necho \"$(basename \"$0\") $*\" >> \"$(dirname \"$0\")/started.txt\"\nsleep 5\n");
            // The script must be executable before any click, so the test waits for chmod to
            // finish.
            Process.Start("chmod", "+x " + path).WaitForExit();
        }

        [Fact]
        public void CallRecordingPage_LaunchesTheToolsFoundThroughTheUninstallEntry()
        {
            // Full path, because the uninstall string stored in the registry has to be absolute.
            string folder = Path.GetFullPath(Path.Combine("test-home", "recording"));
            Directory.CreateDirectory(folder);
            // Removes the record of an earlier run so the line count reflects only this run;
            // File.Delete does not throw when the file is missing.
            File.Delete(Path.Combine(folder, "started.txt"));
            Tool(folder, "confTool.exe");
            Tool(folder, "callBrowser.exe");
            Ui.Devices();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                {
                    // A quoted path to uninstall.exe, which is never created; the test expects the
                    // tools to be found in the folder of this path.
                    key.SetValue("UninstallString", "\"" + Path.Combine(folder, "uninstall.exe") + "\"");
                }
                // The assertion below expects these ports as the tools' arguments: 20000 for
                // confTool.exe and 20001 for callBrowser.exe.
                using (Listener.On("127.0.0.5", 20000))
                using (Listener.On("127.0.0.5", 20001))
                {
                    Ui.Run(delegate
                    {
                        using (App app = new App("127.0.0.5"))
                        {
                            // The item only appears once the scan has found the host, so the test
                            // waits for it instead of reading it at once.
                            Ui.WaitFor(() => app.SubRow("127.0.0.5", ConfigItemType.CallRecording) != null, "the call recording item");
                            app.SubRow("127.0.0.5", ConfigItemType.CallRecording).Selected = true;
                            CallRecordingConfigView page = null;
                            // SingleOrDefault stays null until exactly one call recording page is
                            // in the panel; the loop also waits until both services are shown as
                            // running.
                            Ui.WaitFor(() => (page = app.Views.MainView.ConfigControlPanel.Controls.OfType<CallRecordingConfigView>().SingleOrDefault()) != null
                                && page.LaunchConfigToolEnabled && page.LaunchCallBrowserEnabled, "both services");
                            // Both tools exist in the folder, so the page must not offer the
                            // client installer download.
                            Assert.False(page.DownloadClientInstallerVisible);

                            Ui.Find<Button>(page, "buttonLaunchConfigTool").PerformClick();
                            // The second click comes while the first config tool is still
                            // sleeping, yet the test expects only two lines in total, so it
                            // expects just one config tool start.
                            Ui.Find<Button>(page, "buttonLaunchConfigTool").PerformClick();
                            Ui.Find<Button>(page, "buttonLaunchCallBrowser").PerformClick();
                            string started = Path.Combine(folder, "started.txt");
                            Ui.WaitFor(() => File.Exists(started) && File.ReadAllLines(started).Length == 2, "the tools to start");
                            // Half a second more lets any extra start write a third line, which
                            // the assertion below would then catch.
                            Ui.Pump(500);
                            // Sorted, because the two processes may write their lines in either
                            // order.
                            Assert.Equal(new[] { "callBrowser.exe 127.0.0.5 20001", "confTool.exe 127.0.0.5 20000" }, File.ReadAllLines(started).OrderBy(l => l));

                            // A service that stops after the page is gone has no button to update.
                            CallRecordingConfigItem item = (CallRecordingConfigItem)app.SubRow("127.0.0.5", ConfigItemType.CallRecording).Tag;
                            // The page is disposed before the status changes, and the test passes
                            // only if that change throws nothing.
                            page.Dispose();
                            item.SetServiceStatus(CallRecordingConfigItem.ServiceNames.RecordingService, false);
                        }
                    });
                }
            }
            finally
            {
                // With false as the second argument, the call does not throw if the key is already
                // gone.
                Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            }
        }
    }
}
