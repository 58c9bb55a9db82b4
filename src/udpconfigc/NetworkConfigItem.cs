/*
 * Describes the network-settings configuration item, passing its serial and AgingPassword to the
 * base class and giving it a fixed id, name and item type.
 */
namespace com.priroza.udpconfigc
{
    public class NetworkConfigItem : UdpConfItem
    {
        public NetworkConfigItem(string serial, AgingPassword password)
            : base(serial, password) { }


        public override string Id
        {
            // The id is the inherited ParentIdPrefix followed by "Network"; a prefix "A." gives
            // "A.Network".
            get { return ParentIdPrefix + "Network"; }
        }


        public override string Name
        {
            get { return L.sOf("Network Settings"); }
        }


        public override ConfigItemType ItemType
        {
            get { return ConfigItemType.NetworkSettings; }
        }
    }
}
