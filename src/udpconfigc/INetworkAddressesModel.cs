/*
 * Read-only view of a collection of address entries, with shortcuts to the first entry and first
 * IPv4 address.
 */
using System.Collections.Generic;
using System.Net;

namespace com.priroza.udpconfigc
{
    public interface INetworkAddressesModel
    {
        ICollection<INetworkAddressParams> NetworkAddresses { get; }
        INetworkAddressParams FirstNetworkAddress { get; }
        IPAddress FirstIpV4Address { get; }
    }
}
