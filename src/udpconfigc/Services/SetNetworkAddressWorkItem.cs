/*
 * Sends new IPv4 settings for a device through the setNetworkAddresses JSON-RPC call, with the
 * escaped password in every request. ParseJRpcResult reads no addresses back from the reply. On
 * status 0 it returns the model that was passed in, and on any other status it returns null.
 */
using System;
using System.Collections.Generic;

namespace com.priroza.udpconfigc.Services
{
    public class SetNetworkAddressWorkItem : JRpcWorkItem<INetworkAddressesModel>
    {
        private string password;
        private INetworkAddressesModel networkAddress;

        public SetNetworkAddressWorkItem(string serial, string password, INetworkAddressesModel networkAddress, AsyncCallback<INetworkAddressesModel> callback, bool useSynchronizationContext)
            : base(serial, callback, String.Format("set network addresses on {0}", serial), useSynchronizationContext)
        {
            this.password = password;
            this.networkAddress = networkAddress;
        }

        protected override string JRpcRequestParams()
        {
            foreach (var address in networkAddress.NetworkAddresses)
            {
                return String.Format(
                    "{{\"password\":{0}, \"interface\": \"{1}\", \"ip4\": \"{2}\", \"mask4\": \"{3}\"}}",
                    JsonString(password),
                    address.Name,
                    address.IpV4Address.ToString(),
                    address.IpV4Mask.ToString());
            }
            return String.Format(
                "{{\"password\":{0}}}",
                JsonString(password));
        }

        protected override string JRpcMethod()
        {
            return "setNetworkAddresses";
        }

        protected override INetworkAddressesModel ParseJRpcResult(IDictionary<string, object> result)
        {
            // A status that is not an integer becomes -1, so it counts as failure just like a
            // non-zero code.
            var status = result["status"] is int ? (int)result["status"] : -1;
            if (status != 0)
                return null;

            return networkAddress;
        }
    }
}
