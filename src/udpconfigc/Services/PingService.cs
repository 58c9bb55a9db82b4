/*
 * Pings a host over and over on a background thread: the base class is told to repeat, so each
 * round runs one ping and hands a Result to the callback, three seconds apart, until Stop aborts.
 * Start and Stop just forward to DoWork and Abort.
 */
using System;
using System.Net.NetworkInformation;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Pings a host again and again until stopped and reports each answer.
    /// </summary>
    public class PingService : UdpConfCWorkItemBase<PingService.Result>
    {
        public class Result
        {
            public Result(bool ok)
            {
                OK = ok;
            }

            public bool OK { get; private set; }
        }

        private string host;

        public PingService(string host, AsyncCallback<Result> callback, bool useSynchronizationContext)
            : base(callback, useSynchronizationContext, String.Format("ping {0}", host), true)
        {
            this.host = host;
        }

        public void Start()
        {
            DoWork();
        }

        public void Stop()
        {
            Abort();
        }

        protected override Result PerformWork()
        {
            bool ok = false;
            try
            {
                using (Ping ping = new Ping())
                {
                    // Waits at most 1000 ms; any status other than Success counts as a failed
                    // ping.
                    ok = ping.Send(host, 1000).Status == IPStatus.Success;
                }
            }
            catch
            {
                // A host name that does not resolve cannot be pinged.
            }
            // Failures become OK false, not exceptions, so the callback always gets a Result.
            return new Result(ok);
        }
    }
}
