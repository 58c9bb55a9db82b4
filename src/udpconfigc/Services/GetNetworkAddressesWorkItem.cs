/*
 * Asks a device, identified by serial, for its network addresses through a JSON-RPC call named
 * getNetworkAddresses with empty params. The reply names a main interface and lists IPv4 entries.
 * The parser keeps the address, mask and gateway of the first entry tied to that interface. If no
 * entry matches, the model comes back with an empty address collection.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace com.priroza.udpconfigc.Services
{
    public class GetNetworkAddressesWorkItem : JRpcWorkItem<INetworkAddressesModel>
    {
        public GetNetworkAddressesWorkItem(string serial, AsyncCallback<INetworkAddressesModel> callback, bool useSynchronizationContext)
            : base(serial, callback, String.Format("get network addresses from {0}", serial), useSynchronizationContext)
        {
        }

        protected override string JRpcRequestParams()
        {
            return "{}";
        }

        protected override string JRpcMethod()
        {
            return "getNetworkAddresses";
        }

        protected override INetworkAddressesModel ParseJRpcResult(IDictionary<string,object> result)
        {
            NetworkAddressesModel model = new NetworkAddressesModel();

            string serial = result["serial"].ToString();

            string mainInterface = result["interface"].ToString();

            var ip4Addresses = (System.Collections.IEnumerable)result["ip4"];
            foreach (IDictionary<string, object> adr in ip4Addresses)
            {
                // The entry is matched on its "itrf" name. For example, with interface "eth0" and
                // entries for "eth1" then "eth0", only the second one is used and the loop stops
                // there.
                if (adr["itrf"] as string == mainInterface)
                {
                    NetworkAddressParams param = new NetworkAddressParams(mainInterface);
                    // IPAddress.Parse throws on a missing or malformed value, and the exception
                    // leaves this method.
                    param.IpV4Address = IPAddress.Parse(adr["addr"] as string);
                    param.IpV4Mask = IPAddress.Parse(adr["mask"] as string);
                    param.IpV4Gateway = IPAddress.Parse(adr["gateway"] as string);
                    model.NetworkAddresses.Add(param);
                    break;
                }
            }
            return model;
        }
    }
}
