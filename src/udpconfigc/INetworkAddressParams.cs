/*
 * Settable address data for one named entry: IPv4 address, mask, gateway, and IPv6 address.
 */
using System.Net;

namespace com.priroza.udpconfigc
{
    public interface INetworkAddressParams
    {
        string Name { get; set; }
        IPAddress IpV4Address { get; set; }
        IPAddress IpV4Mask { get; set; }
        IPAddress IpV4Gateway { get; set; }
        IPAddress IpV6Address { get; set; }
    }
}
