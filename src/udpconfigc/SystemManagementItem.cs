/*
 * A configuration item for system management whose Id appends "SystemManagement" to ParentIdPrefix
 * and whose Name is localized through L.sOf.
 */
namespace com.priroza.udpconfigc
{
    public class SystemManagementItem : UdpConfItem
    {
        public SystemManagementItem(string serial, AgingPassword password)
            : base(serial, password) { }

        public override string Id
        {
            get { return ParentIdPrefix + "SystemManagement"; }
        }

        public override string Name
        {
            get { return L.sOf("System Management"); }
        }

        public override ConfigItemType ItemType
        {
            get { return ConfigItemType.SystemManagement; }
        }
    }
}
