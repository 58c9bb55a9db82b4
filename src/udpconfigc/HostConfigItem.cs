/*
 * Represents one network host. It keeps the host's known names and IP addresses with the preferred
 * entry first. Each address change restarts a TCP port probe and a ping against HostAddress. The
 * probe callbacks set the DetectedBy flags, which drive the state of the network sub-item, and
 * answering recording ports create and update a call-recording sub-item. The host's own
 * OperationState follows only DetectedByHostScan, and a change of it asks a RootConfigItem parent
 * to mark duplicate hosts.
 */
using com.priroza.udpconfigc.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace com.priroza.udpconfigc
{
    public class HostConfigItem : ConfigItem
    {
        private string id;
        private string hostNameOrSerial;
        /// <summary>
        /// Three-state detection results: null means unknown or not yet probed, true reachable,
        /// false not reachable.
        /// </summary>
        private bool? detectedByHostScan = null;
        private bool? detectedByTcpConnectPort80 = null;
        private bool? detectedByPing = null;

        private TcpConnectCheckService portCheckService;
        private PingService pingService;

        private List<string> hostNames = new List<string>();
        private List<IPAddress> hostAddresses = new List<IPAddress>();

        /// <summary>
        /// The serial is set before the network sub-item exists, and UpdateHostAddress sets the Id
        /// and starts probing. The network item then gets a new AgingPassword, so each host has its
        /// own password.
        /// </summary>
        public HostConfigItem(string hostAddress, string hostNameOrSerial, bool manuallyAdded)
        {
            HostNameOrSerial = hostNameOrSerial;
            UpdateHostAddress(hostAddress);

            ManuallyAdded = manuallyAdded;
            IsDuplicateToBeRemoved = false;

            OperationState = ConfigItemOperationState.Idle;

            var password = new AgingPassword();

            // A network sub-item is added only when none exists yet.
            var ni = FindSubItem<NetworkConfigItem>(ConfigItemType.NetworkSettings);
            if (ni == null)
            {
                ni = new NetworkConfigItem(HostNameOrSerial, password);
                ni.OperationState = ConfigItemOperationState.Idle;

                // Adding the item makes this host its parent and starts the sub-item's own
                // discovery through ConfigItemCollection.
                SubItems.Add(ni);
            }
        }

        public override string Id
        {
            get { return ParentIdPrefix + "Host-" + id; }
        }

        /// <summary>
        /// Host names come before addresses, so a name is shown whenever one is known.
        /// </summary>
        public override string Name
        {
            get 
            {
                var host = new List<string>(hostNames);
                host.AddRange(hostAddresses.Select(i => i.ToString()));
                return host[0];
            }
        }

        public override ConfigItemType ItemType
        {
            get { return ConfigItemType.Host; }
        }

        public override string PropertiesText
        {
            get { return HostNameOrSerial; }
        }

        public bool ManuallyAdded { get; private set; }

        /// <summary>
        /// Prefers the most recent preferred name over any IP address; this is the target the
        /// probes use.
        /// </summary>
        public string HostAddress
        {
            get
            {
                string retval;
                if (hostNames.Count > 0)
                {
                    retval = hostNames[0];
                }
                else if (hostAddresses.Count > 0)
                {
                    retval = hostAddresses[0].ToString();
                }
                else
                {
                    retval = "";
                }

                return retval;
            }
        }

        public string HostNameOrSerial
        {
            get 
            {
                // Hides a serial that only repeats the address, compared without case. For
                // example, HostAddress "box1" with value "BOX1" gives an empty string.
                return HostAddress.Equals(hostNameOrSerial, StringComparison.CurrentCultureIgnoreCase) ? string.Empty : hostNameOrSerial; 
            }
            set
            {
                // The new value is copied into the network sub-item's Serial when that item
                // exists.
                hostNameOrSerial = value;

                // Update serial number of NetworkOperator object.
                var ni = FindSubItem<NetworkConfigItem>(ConfigItemType.NetworkSettings);
                if (ni != null)
                {
                    ni.Serial = value;
                }
            }
        }

        public bool? DetectedByHostScan
        {
            get { return detectedByHostScan; }
            set
            {
                detectedByHostScan = value;
                UpdateOperationState();
            }
        }

        /// <summary>
        /// Specifies whether the last ConnectToPort80 attempt succeeded. Null, if state is unknown.
        /// </summary>
        public bool? DetectedByTcpConnectPort80
        {
            get { return detectedByTcpConnectPort80; }
            set
            {
                var old = detectedByTcpConnectPort80;
                // Counts null-to-false and false-to-null as changes, because HasValue differs even
                // though both default to false.
                bool changed = old.GetValueOrDefault() != value.GetValueOrDefault() || old.HasValue != value.HasValue;

                detectedByTcpConnectPort80 = value;
                UpdateOperationState();

                if (changed) 
                { 
                    // Raised even when OperationState did not move, since that state ignores this
                    // flag; listeners re-read the flag.
                    OnOperationStateChanged(); 
                }
            }
        }

        public bool? DetectedByPing
        {
            get { return detectedByPing; }
            set
            {
                var old = detectedByPing;
                bool changed = old.GetValueOrDefault() != value.GetValueOrDefault() || old.HasValue != value.HasValue;

                detectedByPing = value;
                UpdateOperationState();

                if (changed)
                {
                    OnOperationStateChanged();
                }
            }
        }

        public bool IsDuplicateToBeRemoved { get; set; }

        /// <summary>
        /// Adds the host to the front of the address or name list, or moves it to the front if
        /// already known, and returns whether anything changed. A change raises
        /// ItemInformationChanged and restarts all probes against the new preferred address.
        /// </summary>
        public bool UpdateHostAddress(string host)
        {
            var changed = false;

            IPAddress ip;
            bool isIpAddress = false;
            // Only IPv4 and IPv6 parses count as addresses; any other string is stored as a host
            // name.
            if (IPAddress.TryParse(host, out ip))
            {
                var af = ip.AddressFamily;
                if (af == AddressFamily.InterNetwork || af == AddressFamily.InterNetworkV6)
                {
                    isIpAddress = true;
                }
            }

            if (isIpAddress)
            {
                if (!hostAddresses.Contains(ip))
                {
                    // name resolution has added a new host.
                    hostAddresses.Insert(0, ip);
                    changed = true;
                }
                else if (!hostAddresses[0].Equals(ip))
                {
                    // name resolution has added a host we already know, but the first IP requires changing the preferred address.
                    hostAddresses.Remove(ip);
                    hostAddresses.Insert(0, ip);
                    changed = true;
                }
            }
            else
            {
                if (!hostNames.Contains(host))
                {
                    // name resolution has added a new host.
                    hostNames.Insert(0, host);
                    changed = true;
                }
                else if (hostNames[0] != host)
                {
                    // name resolution has added a host we already know, but the first name requires changing the preferred address.
                    hostNames.Remove(host);
                    hostNames.Insert(0, host);
                    changed = true;
                }
            }

            // Update ID if it's not set yet.
            if (String.IsNullOrEmpty(id))
            {
                // The first host ever passed becomes the permanent id, so the Id stays stable when
                // the preferred address changes later.
                id = host;
                changed = true;
            }

            if (changed)
            {
                // The probes are stopped before they are restarted, so only one probe pair runs at
                // a time.
                OnItemInformationChanged();

                // Re-start all sub-item services, using new address.
                StopSubItemDiscovery();
                StartSubItemDiscovery();
            }

            return changed;
        }

        /// <summary>
        /// Maps the host-scan result: true gives Operational, false gives Failure, and null gives
        /// Idle.
        /// </summary>
        void UpdateOperationState()
        {
            ConfigItemOperationState originalOperationState = OperationState;

            if (DetectedByHostScan.HasValue)
            {
                OperationState = DetectedByHostScan.Value ? ConfigItemOperationState.Operational : ConfigItemOperationState.Failure;
            }
            else
            {
                OperationState = ConfigItemOperationState.Idle;
            }

            if (OperationState != originalOperationState)
            {
                // Duplicate marking runs only when the state moved and the parent is a
                // RootConfigItem.
                var rci = ParentItem as RootConfigItem;
                if (rci != null)
                {
                    rci.MarkInactiveHostConfigItemDuplicates(this);
                }
            }
        }

        /// <summary>
        /// Probes port 80 plus every call-recording service port, 20000 and 20001, and pings the
        /// host. Both services call back into this item.
        /// </summary>
        public override void StartSubItemDiscovery()
        {
            StopSubItemDiscovery();

            var portsToCheck = new List<int>();
            portsToCheck.Add(80);
            portsToCheck.AddRange(CallRecordingConfigItem.GetServicePorts());

            portCheckService = new TcpConnectCheckService(HostAddress, portsToCheck, portCheck_Completed, true);
            portCheckService.Start();

            pingService = new PingService(HostAddress, ping_Completed, true);
            pingService.Start();
        }

        public override void StopSubItemDiscovery()
        {
            if (portCheckService != null)
            {
                portCheckService.Stop();
                portCheckService = null;
            }

            if (pingService != null)
            {
                pingService.Stop();
                pingService = null;
            }

            // Resetting the flags raises change events, so the network sub-item's state can be
            // reset to Idle.
            DetectedByTcpConnectPort80 = null;
            DetectedByPing = null;
        }

        /// <summary>
        /// Results that carry an exception are dropped. Port 80 feeds the network state, and
        /// recording ports update the recording sub-item.
        /// </summary>
        void portCheck_Completed(TcpConnectCheckService.Result result, bool isFinalResult, Exception exception)
        {
            if (exception == null)
            {
                if (result.Port == 80)
                {
                    DetectedByTcpConnectPort80 = result.OK;
                    UpdateNetworkConfigItemState();
                    return;
                }
                else if(CallRecordingConfigItem.GetServicePorts().Contains(result.Port))
                {
                    var rec = FindSubItem<CallRecordingConfigItem>(ConfigItemType.CallRecording);

                    // A failing port never creates the recording item; only a successful answer
                    // does.
                    if (rec == null && result.OK)
                    {
                        rec = new CallRecordingConfigItem(result.Host);
                        SubItems.Add(rec);
                    }

                    if (rec != null)
                    {
                        // The port number is cast straight to the enum, since the member values
                        // equal the ports.
                        rec.SetServiceStatus((CallRecordingConfigItem.ServiceNames)result.Port, result.OK);
                    }
                }
            }
        }

        /// <summary>
        /// The network item stays Idle until both ping and port 80 have reported. After that only
        /// port 80 decides: ping false with port 80 true gives Operational.
        /// </summary>
        void UpdateNetworkConfigItemState()
        {
            var ni = FindSubItem<NetworkConfigItem>(ConfigItemType.NetworkSettings);
            if (ni != null)
            {
                if (!DetectedByTcpConnectPort80.HasValue || !DetectedByPing.HasValue)
                {
                    ni.OperationState = ConfigItemOperationState.Idle;
                }
                else
                {
                    ni.OperationState = DetectedByTcpConnectPort80.Value ? ConfigItemOperationState.Operational : ConfigItemOperationState.Failure;
                }
            }
        }

        void ping_Completed(PingService.Result result, bool isFinalResult, Exception exception)
        {
            if (exception == null)
            {
                DetectedByPing = result.OK;
                UpdateNetworkConfigItemState();
            }
        }

        /// <summary>
        /// Searches direct children only and returns the first that has the type and casts to T.
        /// </summary>
        T FindSubItem<T>(ConfigItemType itemType) where T : class, IConfigItem
        {
            foreach (var subItem in SubItems)
            {
                if (subItem.ItemType == itemType)
                {
                    T retval = subItem as T;
                    if (retval != null)
                    {
                        return retval;
                    }
                }
            }

            return null;
        }
    }
}
