/*
 * Runs a work item on its own background thread and passes each result or exception to the
 * callback. Run wraps every round of PerformWork in Service.EnterWorkItem and LeaveWorkItem, then
 * hands the outcome to Deliver. Abort can come from any thread. It sets the aborted flag and
 * abortEvent, and kills the helper process while one is running. That process is the one
 * ExecuteUdpConfCProcess registers under a lock on abortEvent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Runs PerformWork on a background thread and hands its result, or the exception it threw,
    /// to the callback: posted to the synchronization context of the thread that started the
    /// work, or called on the worker thread. With multiple results the work repeats until it is
    /// aborted.
    /// </summary>
    public abstract class UdpConfCWorkItemBase<T> : IUdpConfCWorkItem
    {
        /// <summary>
        /// Pause between two rounds of a work item that delivers multiple results.
        /// </summary>
        private static readonly TimeSpan RepeatInterval = TimeSpan.FromSeconds(3);

        readonly AsyncCallback<T> callback;
        readonly bool useSynchronizationContext;
        readonly string name;
        readonly bool multipleResults;
        readonly ManualResetEvent abortEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set in DoWork; null when the starting thread has no context, and then the callback runs
        /// on the worker thread.
        /// </summary>
        SynchronizationContext synchronizationContext;
        /// <summary>
        /// The helper that is running now, or null; it is only read or written under
        /// lock(abortEvent).
        /// </summary>
        Process process;
        /// <summary>
        /// Volatile because Abort writes it on the caller's thread while the worker and the posted
        /// delegates read it.
        /// </summary>
        volatile bool aborted;

        protected UdpConfCWorkItemBase(AsyncCallback<T> callback, bool useSynchronizationContext, string name, bool multipleResults)
        {
            this.callback = callback;
            this.useSynchronizationContext = useSynchronizationContext;
            this.name = name;
            this.multipleResults = multipleResults;
        }

        public UdpConfCService Service { get; set; }

        public void DoWork()
        {
            // Must be read on the calling thread; the new worker thread would not have the
            // caller's context.
            synchronizationContext = SynchronizationContext.Current;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        public void Abort()
        {
            aborted = true;
            // The set event ends the wait between rounds at once, so a repeating item stops
            // without waiting out the three seconds.
            abortEvent.Set();
            lock (abortEvent)
            {
                if (process != null)
                {
                    try
                    {
                        // Killing the helper ends its output, so the ReadLine loop finishes and
                        // PerformWork returns.
                        process.Kill();
                    }
                    catch
                    {
                        // The helper has ended already.
                    }
                }
            }
        }

        protected abstract T PerformWork();

        void Run()
        {
            // For repeating items, abortEvent.WaitOne returns true once Abort runs, which ends the
            // loop; otherwise the next round starts after RepeatInterval.
            do
            {
                T result = default(T);
                Exception exception = null;
                if (Service != null)
                {
                    Service.EnterWorkItem();
                }
                try
                {
                    if (aborted)
                    {
                        // Returning here still runs the finally, so LeaveWorkItem balances
                        // EnterWorkItem, but nothing is delivered.
                        return;
                    }
                    result = PerformWork();
                }
                catch (Exception x)
                {
                    exception = x;
                }
                finally
                {
                    if (Service != null)
                    {
                        // True marks the last round: single-result items, or a repeating item that
                        // was aborted.
                        Service.LeaveWorkItem(this, !multipleResults || aborted);
                    }
                }
                Deliver(result, !multipleResults, exception);
            } while (multipleResults && !abortEvent.WaitOne(RepeatInterval));
        }

        void Deliver(T result, bool isFinalResult, Exception exception)
        {
            if (useSynchronizationContext && synchronizationContext != null)
            {
                synchronizationContext.Post(delegate
                {
                    // Checked again when the post runs, because Abort may come after Post but
                    // before the delegate executes.
                    if (!aborted)
                    {
                        callback(result, isFinalResult, exception);
                    }
                }, null);
            }
            else if (!aborted)
            {
                callback(result, isFinalResult, exception);
            }
        }

        /// <summary>
        /// Runs the helper from the program's folder, lets writeStdIn write its input, hands each
        /// line it prints to stdOutLine and waits for it to end.
        /// </summary>
        protected void ExecuteUdpConfCProcess(string arguments, Action<string> stdOutLine, Action<StreamWriter> writeStdIn)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(Constants.AssemblyFolder, "udpconfc.exe"), arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;

            using (Process udpConfC = Process.Start(startInfo))
            {
                lock (abortEvent)
                {
                    // Registered so that Abort can kill it.
                    process = udpConfC;
                }
                try
                {
                    writeStdIn(udpConfC.StandardInput);
                    // Closing stdin tells the helper its input has ended before any of its output
                    // is read.
                    udpConfC.StandardInput.Close();
                    string line;
                    while ((line = udpConfC.StandardOutput.ReadLine()) != null)
                    {
                        stdOutLine(line);
                    }
                    udpConfC.WaitForExit();
                }
                finally
                {
                    lock (abortEvent)
                    {
                        // Cleared before the using block disposes the process, so Abort never
                        // kills a disposed object.
                        process = null;
                    }
                }
            }
        }
    }
}
