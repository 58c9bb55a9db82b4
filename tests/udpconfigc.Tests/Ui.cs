/*
 * Drives a WinForms program from xUnit tests on one background STA thread. Run queues each test
 * onto that thread, waits up to two minutes, then disposes every open form. While a test runs, a
 * 50 ms Forms timer on the same thread takes the queued answers in order and posts each one to the
 * first visible modal form its predicate accepts, so a test calls Answer before the code that
 * opens the dialog. App builds the main window from a freshly written hosts.xml and lets tests
 * reach its list, rows and pages. Parallel test runs are turned off because all tests share the
 * one thread and the static answer list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Presenter;
using com.priroza.udpconfigc.UI.View.WinForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.priroza.udpconfigc.Tests
{
    /// <summary>
    /// Runs test code on one UI thread, pumps its messages while waiting, and answers the modal
    /// dialogs the program opens.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Actions for the UI thread; Run adds one per test, and the thread runs them one at a time
        /// in the order they were added.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        /// <summary>
        /// Pending (accepts, act) pairs. Only the first pair is ever tried, so answers are used
        /// strictly in order; the list is touched only on the UI thread.
        /// </summary>
        static readonly List<Tuple<Func<Form, bool>, Action<Form>>> answers = new List<Tuple<Func<Form, bool>, Action<Form>>>();
        /// <summary>
        /// The form whose answer has been posted but has not run yet; without it a second tick
        /// before BeginInvoke runs would give the same dialog the next answer as well.
        /// </summary>
        static Form pending;
        static System.Windows.Forms.Timer answerTimer;

        static Ui()
        {
            // The queue is never completed, so this loop blocks for the life of the process; being
            // a background thread, it does not keep the process alive.
            Thread thread = new Thread(delegate () { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Runs the test on the UI thread and rethrows what it threw.</summary>
        public static void Run(Action test)
        {
            Exception failure = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                work.Add(delegate
                {
                    try
                    {
                        // One-time setup on the UI thread, so the timer ticks there whenever
                        // messages are pumped, whether by a modal dialog's loop or by WaitFor and
                        // Pump.
                        if (answerTimer == null)
                        {
                            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                            answerTimer = new System.Windows.Forms.Timer();
                            answerTimer.Interval = 50;
                            answerTimer.Tick += delegate { AnswerDialogs(); };
                            answerTimer.Start();
                        }
                        // Answers left unused by an earlier test must not reach this test's
                        // dialogs.
                        answers.Clear();
                        test();
                    }
                    catch (Exception x)
                    {
                        failure = x;
                    }
                    try
                    {
                        // The forms are copied first because disposing a form removes it from
                        // OpenForms. This step runs even when the test threw, and its own error is
                        // kept only if the test passed.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            form.Dispose();
                        }
                    }
                    catch (Exception x)
                    {
                        failure = failure ?? x;
                    }
                    done.Set();
                });
                // A hung test fails here, but the UI thread stays busy with it, so later tests
                // queue behind it.
                Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)), "the test did not end");
            }
            if (failure != null)
            {
                // Rethrown on the calling thread, with the original exception kept as the inner
                // exception.
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>Pumps messages until the condition holds; fails after the time limit.</summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 20)
        {
            // The condition is checked before the deadline, so one that already holds returns
            // without pumping.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Keeps messages and timer ticks flowing for about this long, in steps of at least 20 ms;
        /// zero or a negative value returns at once.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The next modal dialog that the answer accepts gets its action, in the order the
        /// answers were given. The action is posted, so that a dialog it opens is answered too.
        /// </summary>
        public static void Answer(Func<Form, bool> accepts, Action<Form> act)
        {
            answers.Add(Tuple.Create(accepts, act));
        }

        /// <summary>Answers the next message box with the button of this text and keeps its text.</summary>
        public static void AnswerMessageBox(string button, List<string> texts = null)
        {
            // Reads the private text field of the form that MessageBox shows, looked up by name
            // through reflection on the framework in use.
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Answer(form => text.DeclaringType.IsInstanceOfType(form), form =>
            {
                if (texts != null)
                {
                    texts.Add((string)text.GetValue(form));
                }
                // First throws if no button has exactly this text.
                form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            });
        }

        static void AnswerDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Modal and Visible keep a form that is still being shown from being acted on;
                // forms the first answer rejects are left alone.
                if (answers.Count > 0 && form != pending && form.Modal && form.Visible && answers[0].Item1(form))
                {
                    Action<Form> act = answers[0].Item2;
                    answers.RemoveAt(0);
                    pending = form;
                    // Posting lets the tick return, so act runs from the message queue. A dialog
                    // opened by act has its own modal loop, which still pumps the timer, so the
                    // next answer reaches that dialog too.
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        pending = null;
                        act(form);
                    });
                    // At most one dialog is answered per tick.
                    return;
                }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches nested controls as well; Single throws when there is no match or more than
            // one.
            return parent.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>A key pressed in the control, as the control raises it.</summary>
        public static void Press(Control control, Keys key)
        {
            // Calls the protected OnKeyDown, so the control's KeyDown handlers run without focus
            // or real input.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>
        /// Writes the udpconfc stand-in's device file (127.0.0.0/8 addresses only) and returns its
        /// path.
        /// </summary>
        public static string Devices(params string[] lines)
        {
            // A new file name per call, under test-home relative to the current directory; the
            // environment variable tells the program where to find it.
            string path = Path.GetFullPath(Path.Combine("test-home", "devices-" + Guid.NewGuid().ToString("N") + ".txt"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("UDPCONFC_DEVICES", path);
            return path;
        }

        public static string HostsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OfficeMaster", "udpconfc", "hosts.xml"); }
        }
    }

    /// <summary>
    /// The program started as Program.Main joins it: views, presenters and the main window.
    /// With no manual host hosts.xml is missing; an empty one ("") is left out of the file.
    /// </summary>
    public sealed class App : IDisposable
    {
        public App(params string[] manualHosts)
        {
            File.Delete(Ui.HostsFile);
            if (manualHosts.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Ui.HostsFile));
                // App("a", "", "b") writes <hosts><host name="a" /><host name="b" /></hosts>, and
                // App("") writes an empty <hosts></hosts>, which differs from having no file.
                File.WriteAllText(Ui.HostsFile, "<hosts>" + string.Concat(manualHosts.Where(h => h != "").Select(h => "<host name=\"" + h + "\" />")) + "</hosts>");
            }
            L.ReInit();
            Views = new ViewFactory();
            // The presenter is not kept here; it is reached only through the views it wires up.
            new PresenterFactory(Views).CreateMainPresenter();
            Form = Views.MainView.FindForm();
            Form.Show();
            List = Ui.Find<EditableListView>(Views.MainView, "listView");
        }

        public ViewFactory Views { get; private set; }
        public Form Form { get; private set; }
        public EditableListView List { get; private set; }

        public string Title
        {
            get { return Ui.Find<Label>(Views.MainView, "labelConfigTitle").Text; }
        }

        public ListViewItem Row(string text)
        {
            return List.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == text);
        }

        /// <summary>The row of the item of this type under the host row.</summary>
        public ListViewItem SubRow(string host, ConfigItemType type)
        {
            // Returns null when the host row is missing or no item of that type has the host row's
            // item as its parent.
            return List.Items.Cast<ListViewItem>().FirstOrDefault(i =>
                ((IConfigItem)i.Tag).ItemType == type && Row(host) != null && ((IConfigItem)i.Tag).ParentItem == Row(host).Tag);
        }

        public T Page<T>() where T : Control
        {
            // Throws unless exactly one page of type T is visible.
            return Views.MainView.ConfigControlPanel.Controls.OfType<T>().Single(c => c.Visible);
        }

        public void Dispose()
        {
            // Discovery is stopped on each row's item and on that item's root before the form
            // goes; both casts expect every row's Tag to be a ConfigItem.
            foreach (ListViewItem row in List.Items)
            {
                ((ConfigItem)((IConfigItem)row.Tag).RootItem).StopSubItemDiscovery();
                ((ConfigItem)row.Tag).StopSubItemDiscovery();
            }
            Form.Dispose();
        }
    }
}
