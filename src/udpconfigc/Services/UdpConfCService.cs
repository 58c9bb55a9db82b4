/*
 * Creates the work items for scanning devices, reading and writing network addresses and checking
 * a password, and starts each one through Begin. Begin records the item and points it back at this
 * service before calling DoWork. The helperSemaphore starts at one: EnterWorkItem takes it and
 * LeaveWorkItem gives it back, so only one holder runs between those two calls. workItems is
 * shared with AbortAsyncOperation, and every access to it takes a lock on the list.
 */
using System.Collections.Generic;
using Meldedex.Threading;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Starts the work items that talk to the udpconfc helper. The helper runs for one work item
    /// at a time; a work item started while another one runs waits for it.
    /// </summary>
    public class UdpConfCService
    {
        private Semaphore helperSemaphore = new Semaphore(1);
        /// <summary>
        /// Holds every item started here until it leaves finished or is aborted.
        /// </summary>
        private List<IUdpConfCWorkItem> workItems = new List<IUdpConfCWorkItem>();

        public void BeginScanDevices(IEnumerable<string> hosts, AsyncCallback<IEnumerable<ScanDevicesWorkItem.ScanResult>> callback, bool multipleResults)
        {
            Begin(new ScanDevicesWorkItem(hosts, callback, multipleResults));
        }

        public void BeginGetConfigParams(string serial, AsyncCallback<INetworkAddressesModel> callback, bool useSynchronizationContext)
        {
            Begin(new GetNetworkAddressesWorkItem(serial, callback, useSynchronizationContext));
        }

        public void BeginSetConfigParams(string serial, string password, NetworkAddressesModel networkAddresses, AsyncCallback<INetworkAddressesModel> callback, bool useSynchronizationContext)
        {
            Begin(new SetNetworkAddressWorkItem(serial, password, networkAddresses, callback, useSynchronizationContext));
        }

        public void BeginPasswordValidation(string serial, string password, AsyncCallback<IPasswordValidationModel> callback, bool useSynchronizationContext)
        {
            Begin(new PasswordValidationWorkItem(serial, password, callback, useSynchronizationContext));
        }

        /// <summary>
        /// Aborts every work item started here; their callbacks are dropped.
        /// </summary>
        public void AbortAsyncOperation()
        {
            // The same lock as Begin and LeaveWorkItem, so an item being added or removed is never
            // missed or aborted twice.
            lock (workItems)
            {
                foreach (IUdpConfCWorkItem workItem in workItems)
                {
                    workItem.Abort();
                }
                workItems.Clear();
            }
        }

        internal void EnterWorkItem()
        {
            helperSemaphore.P();
        }

        /// <summary>
        /// finished false gives back the helper but keeps the item listed, so AbortAsyncOperation
        /// can still reach it.
        /// </summary>
        internal void LeaveWorkItem(IUdpConfCWorkItem workItem, bool finished)
        {
            if (finished)
            {
                lock (workItems)
                {
                    workItems.Remove(workItem);
                }
            }
            helperSemaphore.V();
        }

        private void Begin(IUdpConfCWorkItem workItem)
        {
            // Service is set before DoWork runs, so the item can already call EnterWorkItem and
            // LeaveWorkItem on this service.
            workItem.Service = this;
            lock (workItems)
            {
                // The item is listed before it starts, so an abort issued while it runs still
                // finds it.
                workItems.Add(workItem);
            }
            workItem.DoWork();
        }
    }
}
