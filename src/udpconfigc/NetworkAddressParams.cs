/*
 * Holds a named set of addresses, one IPv4 address with its mask and gateway plus one IPv6
 * address, as freely settable properties. It gives the set value equality: Equals and GetHashCode
 * look at the same five fields in the same order.
 */
using System;
using System.Net;

namespace com.priroza.udpconfigc
{
    public class NetworkAddressParams : INetworkAddressParams
    {
        /// <summary>
        /// Leaves all four addresses null; callers fill them through the setters.
        /// </summary>
        public NetworkAddressParams(string name) :
            this(name, null, null, null, null)
        {
        }
        
        public NetworkAddressParams(string name, IPAddress ipV4Address, 
            IPAddress ipV4Mask,
            IPAddress ipV4Gateway, IPAddress ipV6Address)
        {
            this.Name = name;
            this.IpV4Address = ipV4Address;
            this.IpV4Mask = ipV4Mask;
            this.IpV4Gateway = ipV4Gateway;
            this.IpV6Address = ipV6Address;
        }

        #region INetworkAddressParams Members

        public string Name { get; set; }

        public IPAddress IpV4Address { get; set; }

        public IPAddress IpV4Mask { get; set; }

        public IPAddress IpV4Gateway { get; set; }

        public IPAddress IpV6Address { get; set; }

        #endregion

        /// <summary>
        /// Accepts any INetworkAddressParams, not only this class. Name is compared with string ==
        /// and the addresses with Object.Equals, so two null addresses count as equal while a null
        /// address against a set one does not; the first differing field decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isEqual = true;

            INetworkAddressParams other = obj as INetworkAddressParams;
            if (other == null)
            {
                isEqual = false;
            }
            else if (this.Name != other.Name)
            {
                isEqual = false;
            }
            else if (!Object.Equals(this.IpV4Address, other.IpV4Address))
            {
                isEqual = false;
            }
            else if (!Object.Equals(this.IpV4Mask, other.IpV4Mask))
            {
                isEqual = false;
            }
            else if (!Object.Equals(this.IpV4Gateway, other.IpV4Gateway))
            {
                isEqual = false;
            }
            else if (!Object.Equals(this.IpV6Address, other.IpV6Address))
            {
                isEqual = false;
            }

            return isEqual;
        }

        /// <summary>
        /// Starts from 91 and, for each field, multiplies by 7 and adds that field's hash. With all
        /// five fields null the result is 91 * 7 * 7 * 7 * 7 = 218491.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((unchecked(13 * 7) + HashOf(Name)) * 7 + HashOf(IpV4Address)) * 7 + HashOf(IpV4Mask)) * 7
                        + HashOf(IpV4Gateway)) * 7 + HashOf(IpV6Address);
        }

        /// <summary>
        /// Null counts as 0, so an unset address still gives a defined hash.
        /// </summary>
        private static int HashOf(object value)
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
