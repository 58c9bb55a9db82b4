/*
 * Probes whether one host accepts TCP connections, trying one port of a fixed list each time
 * PerformWork runs and moving round the list. Start hands control to the base work item's DoWork,
 * which runs PerformWork and delivers each Result to the callback, and Stop calls the base Abort.
 * The ports are copied into a new list at construction, so later changes to the caller's list do
 * not reach the probe. The list needs at least one port, because the first call reads index 0.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Tries a TCP connection to the ports of a host, one port a round in turn, until stopped,
    /// and reports each attempt.
    /// </summary>
    public class TcpConnectCheckService : UdpConfCWorkItemBase<TcpConnectCheckService.Result>
    {
        public class Result
        {
            public Result(string host, int port, bool ok)
            {
                Host = host;
                Port = port;
                OK = ok;
            }

            public string Host { get; private set; }
            public int Port { get; private set; }
            public bool OK { get; private set; }
        }

        private string host;
        private List<int> ports;
        private int nextPortIndex = 0;

        public TcpConnectCheckService(string host, List<int> ports, AsyncCallback<Result> callback, bool useSynchronizationContext)
            : base(callback, useSynchronizationContext, String.Format("tcp connect check {0}", host), true)
        {
            this.host = host;
            this.ports = new List<int>(ports);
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
            // nextPortIndex wraps with the modulo: with three ports the calls use indices 0, 1, 2,
            // 0, 1 and so on.
            int port = ports[nextPortIndex];
            nextPortIndex = (nextPortIndex + 1) % ports.Count;

            bool ok = false;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Wait(2000) gives up after two seconds and returns false, so a slow host
                    // counts as failed. A failed connect surfaces as an exception from Wait and is
                    // caught below, leaving ok false. The client is disposed when the using block
                    // ends in either case.
                    ok = client.ConnectAsync(host, port).Wait(2000) && client.Connected;
                }
            }
            catch
            {
                // Refused, unreachable, or a host name that does not resolve.
            }
            // Every attempt yields a Result, a failed one included.
            return new Result(host, port, ok);
        }
    }
}
