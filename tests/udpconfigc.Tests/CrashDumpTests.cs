/*
 * Drives the crash handler through reflection on CrashDump's private static members and checks
 * what the user sees and what gets mailed. The first test sends mail to a fresh outbox folder
 * given by MAPI_OUTBOX and adds a log file to isolated storage. It queues answers to the two
 * message boxes, then calls HandleException and showExceptionDialog in that order. It then expects
 * the dump to hold both the exception and the log, and the mail to carry the dump as an
 * attachment. The second test disposes a host page's presenter with false, the path a finalizer
 * takes, and expects the page to survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using com.priroza.udpconfigc.UI.Presenter;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    public class CrashDumpTests
    {
        static void Invoke(string method, params object[] arguments)
        {
            // Looks the method up by name among the private static members; any exception it
            // throws arrives wrapped in a TargetInvocationException.
            typeof(CrashDump).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
        }

        /// <summary>
        /// The handler's two steps without its final Environment.Exit: the dump, then the dialog
        /// that mails it. VersionInfo reads the program's attributes, as in the program.
        /// </summary>
        [Fact]
        public void UnhandledException_WritesTheDumpAndMailsIt()
        {
            string outbox = Path.GetFullPath(Path.Combine("test-home", "outbox-crash"));
            // Clears mail from earlier runs so that Single below finds only this test's message.
            if (Directory.Exists(outbox))
            {
                Directory.Delete(outbox, true);
            }
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            // Points VersionInfo's private static field at the assembly that holds CrashDump, so
            // the dialog's texts come from that assembly's attributes.
            typeof(VersionInfo).GetField("assembly", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(CrashDump).Assembly);
            // The dump path is checked after the handler runs; its folder is created first in case
            // the test's Personal folder does not exist.
            string dump = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "udpconfcCrashDump.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(dump));
            // The program's isolated storage, with a file in a folder of its own.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            // The log sits in a subfolder, so the dump contains it only if the handler also reads
            // files inside folders of the store.
            store.CreateDirectory("logs");
            using (StreamWriter log = new StreamWriter(new IsolatedStorageFileStream(Path.Combine("logs", "session.log"), FileMode.Create, store)))
            {
                log.Write("the log of this test");
            }
            // CrashDump reads the store from its private static isoStore field, so it gets this
            // store with the log in it.
            typeof(CrashDump).GetField("isoStore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, store);

            Ui.Run(delegate
            {
                List<string> texts = new List<string>();
                // Answers are given in the order the boxes appear: Yes to the crash question, then
                // OK to the confirmation. Both texts are collected in that order into texts[0] and
                // texts[1].
                Ui.AnswerMessageBox("Yes", texts);
                Ui.AnswerMessageBox("OK", texts);
                Invoke("HandleException", new InvalidOperationException("the crash of this test"));
                Invoke("showExceptionDialog");

                Assert.Contains("the crash of this test", File.ReadAllText(dump));
                Assert.Contains("the log of this test", File.ReadAllText(dump));
                Assert.StartsWith("Sorry, the application udpconfc Appliance Finder has stopped unexpectedly.", texts[0]);
                Assert.Equal("Crash dump successfully submitted to support@vendor-support.example.", texts[1]);
                string message = Directory.GetDirectories(outbox).Single();
                Assert.Contains("To: support@vendor-support.example", File.ReadAllText(Path.Combine(message, "message.txt")));
                // The attachment must match the dump file byte for byte.
                Assert.Equal(File.ReadAllText(dump), File.ReadAllText(Path.Combine(message, "udpconfcCrashDump.txt")));
            });
        }

        /// <summary>
        /// At exit the finalizers of the open pages run: they leave the controls alone, so no
        /// exception of theirs reaches the crash handler and overwrites the dump.
        /// </summary>
        [Fact]
        public void Exit_FinalizedPagesLeaveTheirControlsAlone()
        {
            Ui.Devices();
            Ui.Run(delegate
            {
                using (App app = new App("127.0.0.7"))
                {
                    // The presenter is built directly for the host row, not through selection, so
                    // the test holds its only reference.
                    ConfigPresenter presenter = (ConfigPresenter)new PresenterFactory(app.Views).CreateConfigPresenter((IConfigItem)app.Row("127.0.0.7").Tag);
                    presenter.Activate();
                    // Dispose(false) runs as it would from a finalizer; the page still being in
                    // the panel afterwards shows that this path does not touch the controls.
                    typeof(ConfigPresenter).GetMethod("Dispose", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(presenter, new object[] { false });
                    Assert.NotNull(app.Page<HostConfigView>());
                }
            });
        }
    }
}
