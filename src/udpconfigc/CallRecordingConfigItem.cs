/*
 * Tracks whether the call-recording services on one host answer, keyed by an enum whose values
 * double as their TCP port numbers. Each status report is stored per service, raises
 * ServiceStatusChanged when it differs from the stored value, and then sets OperationState from
 * the whole map. The item's Id nests under its parent's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.priroza.udpconfigc
{
    public class CallRecordingConfigItem : ConfigItem
    {
        public delegate void ServiceStatusChangedHandler(object sender, CallRecordingConfigItem.ServiceNames service, bool state);

        public event ServiceStatusChangedHandler ServiceStatusChanged = null;

        /// <summary>
        /// HostConfigItem probes these values as TCP ports and casts an answering port back to a
        /// member, so each value must stay equal to its port.
        /// </summary>
        public enum ServiceNames
        {
            RecordingService = 20000,
            IndexingService = 20001
        }

        /// <summary>
        /// Holds only services that have been reported at least once, so an absent key means "never
        /// reported".
        /// </summary>
        Dictionary<ServiceNames, bool> serviceStatus = new Dictionary<ServiceNames, bool>();

        public CallRecordingConfigItem(string hostName)
        {
            HostName = hostName;
        }

        public override string Id { get { return ParentIdPrefix + "CallRecording"; } }
        public override string Name { get { return L.sOf("Call Recording"); } }
        public override ConfigItemType ItemType { get { return ConfigItemType.CallRecording; } }

        public string HostName { get; private set; }

        public static IEnumerable<int> GetServicePorts()
        {
            return Enum.GetValues(typeof(ServiceNames)).Cast<int>();
        }

        /// <summary>
        /// Does nothing on a repeated identical report. Otherwise any service that is up makes the
        /// item Operational, and only all known services down gives Failure. For example, Recording
        /// true and Indexing false gives Operational.
        /// </summary>
        public void SetServiceStatus(ServiceNames service, bool ok)
        {
            if (!serviceStatus.ContainsKey(service) || serviceStatus[service] != ok)
            {
                serviceStatus[service] = ok;

                OnServiceStatusChanged(service, ok);

                ConfigItemOperationState newOperationState = ConfigItemOperationState.Failure;
                foreach (var i in serviceStatus)
                {
                    if (i.Value)
                    {
                        newOperationState = ConfigItemOperationState.Operational;
                        break;
                    }
                }
                
                OperationState = newOperationState;
            }
        }

        /// <summary>
        /// A service that was never reported counts as down.
        /// </summary>
        public bool GetServiceStatus(ServiceNames service)
        {
            return serviceStatus.ContainsKey(service) && serviceStatus[service];
        }

        void OnServiceStatusChanged(ServiceNames service, bool ok)
        {
            if (ServiceStatusChanged != null)
            {
                ServiceStatusChanged(this, service, ok);
            }
        }
    }
}
