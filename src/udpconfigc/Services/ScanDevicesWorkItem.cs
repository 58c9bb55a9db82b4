using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Runs the helper's scan mode, hands it the manually added hosts and reads one "serial
    /// address" line per device it found. The results are delivered on the thread that started
    /// the scan.
    /// </summary>
    public class ScanDevicesWorkItem : UdpConfCWorkItemBase<IEnumerable<ScanDevicesWorkItem.ScanResult>>
    {
        public class ScanResult
        {
            public ScanResult(IPAddress ip, string id)
            {
                Ip = ip;
                Id = id;
            }

            public IPAddress Ip { get; private set; }
            public string Id { get; private set; }
        }

        private List<string> hosts;

        public ScanDevicesWorkItem(IEnumerable<string> hosts, AsyncCallback<IEnumerable<ScanResult>> callback, bool multipleResults)
            : base(callback, true, "scan devices", multipleResults)
        {
            // Copied here, so that later changes of the caller's list do not reach the scan thread.
            this.hosts = new List<string>(hosts);
        }

        protected override IEnumerable<ScanResult> PerformWork()
        {
            List<ScanResult> results = new List<ScanResult>();

            ExecuteUdpConfCProcess(
                "-l",
                delegate(string line)
                {
                    string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    IPAddress ip;
                    if (fields.Length == 2 && IPAddress.TryParse(fields[1], out ip))
                    {
                        results.Add(new ScanResult(ip, fields[0]));
                    }
                },
                delegate(StreamWriter stdIn)
                {
                    foreach (string host in hosts)
                    {
                        stdIn.WriteLine(host);
                    }
                });

            return results;
        }
    }
}
