/*
 * Forms the root of the configuration tree, whose sub items are host items. Starting discovery
 * launches a UdpConfCService scan over the manually entered hosts, with scanWorkItem_Completed as
 * its callback. Each callback adds or updates host items through GetOrAddHostConfigItem, sets or
 * clears their scan flag, and removes duplicates marked earlier by
 * MarkInactiveHostConfigItemDuplicates, all between the begin and end change events. Host items
 * are matched by address, resolving names through DNS where needed, or by name or serial, and any
 * change to the manual host list restarts the scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

using com.priroza.udpconfigc.Services;
using System.Net;


namespace com.priroza.udpconfigc
{
    public class RootConfigItem : ConfigItem
    {
        /// <summary>
        /// Subscribing here means every add or remove on hosts restarts discovery.
        /// </summary>
        public RootConfigItem() {
            OperationState = ConfigItemOperationState.Neutral;

            hosts.CollectionChanged += new NotifyCollectionChangedEventHandler(hosts_CollectionChanged);
        }

        /// <summary>
        /// Null when no scan runs; it is set and cleared only inside lock(this) in the start and
        /// stop methods.
        /// </summary>
        private UdpConfCService udpConfC = null;

        /// <summary>
        /// Raised around each scan callback; the end event comes from a finally block, so it
        /// follows the begin event even when processing throws.
        /// </summary>
        public delegate void ItemInformationBeginChangeEventHandler(object sender);
        public event ItemInformationBeginChangeEventHandler ItemInformationBeginChange;
        public delegate void ItemInformationEndChangeEventHandler(object sender);
        public event ItemInformationEndChangeEventHandler ItemInformationEndChange;

        /// <summary>
        /// Addresses entered by hand; passed to BeginScanDevices with each new scan.
        /// </summary>
        private ObservableCollection<string> hosts = new ObservableCollection<string>();

        public override string Id
        {
            get { return "Root";  }
        }

        public override string Name
        {
            get
            {
                return string.Empty;
            }
        }

        public override ConfigItemType ItemType
        {
            get
            {
                return ConfigItemType.Root;
            }
        }

        public ReadOnlyObservableCollection<string> Hosts
        {
            get
            {
                // A new wrapper on each call over the same collection, so later changes show
                // through it.
                return new ReadOnlyObservableCollection<string>(hosts);
            }
        }

        public override void StartSubItemDiscovery()
        {
            lock(this)
            {
                // Stopping first clears udpConfC, so each call replaces a running scan with a new
                // one. The lock is taken again inside the stop method, which a monitor allows on
                // the same thread.
                StopSubItemDiscovery();

                if (udpConfC == null)
                {
                    udpConfC = new UdpConfCService();
                    udpConfC.BeginScanDevices(hosts, scanWorkItem_Completed, true);
                }

            }
        }

        public override void StopSubItemDiscovery()
        {
            lock(this)
            {
                if (udpConfC != null)
                {
                    udpConfC.AbortAsyncOperation();
                    udpConfC = null;
                }

            }
        }

        private void hosts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on the thread that changed hosts, so the scan restarts before Add or Remove
            // returns.
            StopSubItemDiscovery();
            StartSubItemDiscovery();
        }

        public void AddManualHostConfigItem(string hostAddress)
        {
            // The check keeps each address once in hosts, and adding one restarts the scan before
            // the item is looked up. An existing item keeps its manual flag, which only a newly
            // created item receives, and the null name or serial keeps the stored one.
            if (!hosts.Contains(hostAddress))
            {
                hosts.Add(hostAddress);
            }
            GetOrAddHostConfigItem(hostAddress, null, true);
        }

        public void RemoveManualConfigItem(IConfigItem item)
        {
            // Only host items have an address in hosts; removing that address restarts the scan,
            // and then the item leaves the tree whatever its type.
            HostConfigItem hostConfigItem = item as HostConfigItem;
            if (hostConfigItem != null)
            {
               if (hosts.Contains(hostConfigItem.HostAddress))
               {
                   hosts.Remove(hostConfigItem.HostAddress);
               }
            }

            SubItems.RecursiveRemove(item);
        }

        private static bool IsActiveHost(HostConfigItem hostConfigItem)
        {
            ConfigItemOperationState state = hostConfigItem.OperationState;
            // Any state other than Idle or Failure, Neutral included, counts as active.
            return !(state == ConfigItemOperationState.Idle || state == ConfigItemOperationState.Failure);
        }

        public void MarkInactiveHostConfigItemDuplicates(HostConfigItem hostConfigItem)
        {
            // An active item marks each inactive duplicate with the same name or serial; the loop
            // ends because the search skips items already marked. An inactive item marks itself
            // when an active duplicate exists. Example: active A and idle B both have serial S1.
            // Called for B, B is marked; called for A, B is marked if it was not added by hand.
            // Marked items leave the tree in the next scan callback.
            if (IsActiveHost(hostConfigItem))
            {
                HostConfigItem otherInactiveConfigItem = FindHostConfigItemDuplicate(hostConfigItem, false);
                while (otherInactiveConfigItem != null)
                {
                    // mark the inactive duplicates for removal
                    otherInactiveConfigItem.IsDuplicateToBeRemoved = true;

                    otherInactiveConfigItem = FindHostConfigItemDuplicate(hostConfigItem, false);
                }
            }
            else
            {
                HostConfigItem otherActiveConfigItem = FindHostConfigItemDuplicate(hostConfigItem, true);
                if (otherActiveConfigItem != null)
                {
                    hostConfigItem.IsDuplicateToBeRemoved = true;
                }
            }
        }

        private void OnBeginChange()
        {
            if (ItemInformationBeginChange != null)
                ItemInformationBeginChange(this);
        }

        private void OnEndChange()
        {
            if (ItemInformationEndChange != null)
                ItemInformationEndChange(this);
        }

        private void CleanupHostConfigItemDuplicates()
        {
            bool checkAgain;

            // After each removal the loop leaves the enumeration and starts a new pass, so
            // SubItems is never changed while it is enumerated. The loop ends on a pass that finds
            // no marked host.
            do 
            {
                checkAgain = false;

                foreach (IConfigItem subItem in SubItems)
                {
                    HostConfigItem hostConfigItem = subItem as HostConfigItem;
                    if (hostConfigItem != null && hostConfigItem.IsDuplicateToBeRemoved)
                    {
                        SubItems.RecursiveRemove(hostConfigItem);
                        checkAgain = true;

                        break;
                    }
                }
            } while (checkAgain);            

        }

        /// <summary>
        /// A duplicate shares a non-empty name or serial, is not the item itself, is not already
        /// marked and has the requested activity. An inactive candidate that was added by hand is
        /// never returned, so an active item never marks a manual one.
        /// </summary>
        private HostConfigItem FindHostConfigItemDuplicate(HostConfigItem hostConfigItem, bool duplicateMustBeActive)
        {
            foreach (IConfigItem subItem in SubItems)
            {
                if (subItem.ItemType == ConfigItemType.Host)
                {
                    HostConfigItem otherHostConfigItem = subItem as HostConfigItem;
                    if (
                        otherHostConfigItem != null &&
                        otherHostConfigItem != hostConfigItem &&
                        !otherHostConfigItem.IsDuplicateToBeRemoved &&
                        IsActiveHost(otherHostConfigItem) == duplicateMustBeActive &&
                        !string.IsNullOrEmpty(otherHostConfigItem.HostNameOrSerial) &&
                        otherHostConfigItem.HostNameOrSerial == hostConfigItem.HostNameOrSerial)
                    {
                        if (duplicateMustBeActive || !otherHostConfigItem.ManuallyAdded)
                        {
                            return otherHostConfigItem;
                        }
                    }
                }
            }

            return null;
        }

        private static bool compareHostAddresses(string host1, string host2)
        {
            bool isMatch = false;

            if (host1 == host2)
            {
                isMatch = true;
            }
            else
            {
                IPHostEntry entry1 = null;
                IPHostEntry entry2 = null;

                IPAddress tmp;

                if (!IPAddress.TryParse(host1, out tmp))
                {
                    try
                    {
                        entry1 = AsyncDnsResolver.GetHostEntry(host1);
                    }
                    catch
                    {
                    }
                }

                if (!IPAddress.TryParse(host2, out tmp))
                {
                    try
                    {
                        entry2 = AsyncDnsResolver.GetHostEntry(host2);
                    }
                    catch
                    {
                    }
                }

                isMatch = checkIPAddressList(host2, entry1) || checkIPAddressList(host1, entry2);

                if (!isMatch && entry1 != null && entry2 != null)
                {
                    foreach (IPAddress hostAddress in entry1.AddressList)
                    {
                        if (checkIPAddressList(hostAddress.ToString(), entry2))
                        {
                            isMatch = true;
                            break;
                        }
                    }
                }
            }

            return isMatch;
        }

        private static bool checkIPAddressList(string hostOrAddress, IPHostEntry hostEntry)
        {
            bool isMatch = false;

            if (hostEntry != null && !string.IsNullOrEmpty(hostOrAddress))
            {
                foreach (IPAddress address in hostEntry.AddressList)
                {
                    if (address.ToString() == hostOrAddress)
                    {
                        isMatch = true;
                        break;
                    }
                }
            }

            return isMatch;
        }

        private static HostConfigItem FindHostConfigItem(IConfigItemCollection subItems, string hostAddress, string hostNameOrSerial)
        {
            foreach (IConfigItem configItem in subItems)
            {
                if (configItem.ItemType == ConfigItemType.Host)
                {
                    HostConfigItem hostConfigItem = configItem as HostConfigItem;
                    if (hostConfigItem != null)
                    {
                        // && binds tighter than ||, so an empty name or serial leaves matching to
                        // the address alone; the first matching host item wins.
                        if (
                            compareHostAddresses(hostConfigItem.HostAddress, hostAddress) ||
                            !string.IsNullOrEmpty(hostNameOrSerial) && hostConfigItem.HostNameOrSerial == hostNameOrSerial)
                        {
                            // The caller sets a new name or serial, so that the change is
                            // announced, and keeps the known one when it passes none.
                            return hostConfigItem;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each result's IP goes through compareHostAddresses, so a host entered by name is found
        /// when it resolves to a scanned IP.
        /// </summary>
        private static bool IsHostInScanResult(string hostAddress, IEnumerable<ScanDevicesWorkItem.ScanResult> scanResults)
        {
            bool isFound = false;

            foreach (ScanDevicesWorkItem.ScanResult scanResult in scanResults)
            {
                if (compareHostAddresses(hostAddress, scanResult.Ip.ToString()))
                {
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }

        private void scanWorkItem_Completed(IEnumerable<ScanDevicesWorkItem.ScanResult> result, bool isFinalResult, Exception exception)
        {
            OnBeginChange();

            try
            {
                // On an error or a null result the host items stay as they were, but marked
                // duplicates are still removed. The result is also enumerated once per host item
                // below, so it must allow repeated enumeration.
                if (result != null && exception == null)
                {
                    foreach (ScanDevicesWorkItem.ScanResult scanResult in result)
                    {
                        // Scan results never create manual items, and each result's Id becomes the
                        // name or serial.
                        GetOrAddHostConfigItem(scanResult.Ip.ToString(), scanResult.Id, false).DetectedByHostScan = true;
                    }

                    foreach (IConfigItem configItem in SubItems)
                    {
                        HostConfigItem hostConfigItem = configItem as HostConfigItem;
                        if (hostConfigItem != null)
                        {
                            if (!IsHostInScanResult(hostConfigItem.HostAddress, result))
                            {
                                hostConfigItem.DetectedByHostScan = false;
                            }
                        }
                    }
                }

                CleanupHostConfigItemDuplicates();
            }
            finally
            {
                OnEndChange();
            }
        }

        public HostConfigItem GetOrAddHostConfigItem(string hostAddress, string hostNameOrSerial, bool manuallyAdded)
        {
            HostConfigItem hostConfigItem = FindHostConfigItem(SubItems, hostAddress, hostNameOrSerial);
            if (hostConfigItem == null)
            {
                hostConfigItem = new HostConfigItem(hostAddress, hostNameOrSerial, manuallyAdded);
                SubItems.Add(hostConfigItem);
            }
            else
            {
                if (hostConfigItem.UpdateHostAddress(hostAddress))
                    OnSubItemCollectionChanged(null, null);
            }

            // A null name or serial never clears the stored one.
            if (hostNameOrSerial != null && hostConfigItem.HostNameOrSerial != hostNameOrSerial)
            {
                hostConfigItem.HostNameOrSerial = hostNameOrSerial;
                OnSubItemCollectionChanged(null, null);
            }
            
            return hostConfigItem;
        }

    }
}
