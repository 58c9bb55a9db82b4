/*
 * Keeps an ordered list of named address sets and gives quick access to the first entry and its
 * IPv4 address. Two models are compared by matching entries by name, so the order of the lists
 * affects neither Equals nor GetHashCode.
 */
using System.Collections.Generic;
using System.Net;

namespace com.priroza.udpconfigc
{
    public class NetworkAddressesModel : INetworkAddressesModel
    {
        /// <summary>
        /// Returns the internal list itself, so callers add and remove entries on it directly.
        /// </summary>
        public ICollection<INetworkAddressParams> NetworkAddresses
        {
            get { return networkAddresses; }
        }

        /// <summary>
        /// The first entry in list order, or null for an empty list.
        /// </summary>
        public INetworkAddressParams FirstNetworkAddress
        {
            get
            {
                foreach (INetworkAddressParams networkAddress in networkAddresses)
                {
                    return networkAddress;
                }

                return null;
            }
        }

        /// <summary>
        /// Null both for an empty list and for a first entry without an IPv4 address.
        /// </summary>
        public IPAddress FirstIpV4Address
        {
            get
            {
                INetworkAddressParams first = FirstNetworkAddress;
                if (first != null)
                {
                    return first.IpV4Address;
                }
                else
                {
                    return null;
                }
            }
        }


        private List<INetworkAddressParams> networkAddresses = new List<INetworkAddressParams>();

        public override bool Equals(object obj)
        {
            bool isEqual = true;

            INetworkAddressesModel other = obj as INetworkAddressesModel;
            if (other == null)
            {
                isEqual = false;
            }
            else 
            {
                if (networkAddresses.Count != other.NetworkAddresses.Count)
                {
                    isEqual = false;
                }
                else
                {
                    // Each own entry is looked up in the other model by name; a missing name gives
                    // null, which Equals rejects. The loop casts to NetworkAddressParams, so every
                    // entry must be of that class.
                    foreach (NetworkAddressParams parameters in networkAddresses)
                    {
                        INetworkAddressParams otherParameters = FindNetworkAddress(parameters.Name, other.NetworkAddresses);

                        if (!parameters.Equals(otherParameters))
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }

            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            int hashCode = 13;
            foreach (NetworkAddressParams networkAddress in networkAddresses)
            {
                // A sum does not depend on the order of the entries, just as Equals does not.
                hashCode += networkAddress.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Linear search that returns the first entry whose name equals the given one by string ==,
        /// so a null name finds an entry with a null name; returns null when none matches.
        /// </summary>
        private static INetworkAddressParams FindNetworkAddress(string name, ICollection<INetworkAddressParams> networkAddresses)
        {
            foreach (INetworkAddressParams networkAddressParams in networkAddresses)
            {
                if (name == networkAddressParams.Name)
                {
                    return networkAddressParams;
                }
            }

            return null;
        }
    }
}
