/*
 * Contract for the device tree behind the UI. It exposes a root item and lets callers add a host
 * by address or remove an item. It raises events around a batch of changes and for each item's
 * information, operation state, pending-changes flag and child collection.
 */
using System.Collections.Generic;

namespace com.priroza.udpconfigc.UI.Model
{
    public delegate void DeviceTreeBeginChange();
    public delegate void DeviceTreeEndChange();
    public delegate void DeviceTreeItemInformationChanged(IConfigItem configItem);
    public delegate void DeviceTreeOperationStateChanged(IConfigItem configItem, ConfigItemOperationState operationState);
    public delegate void DeviceTreeChangesPendingChanged(IConfigItem configItem, bool changesPending);
    /// <summary>
    /// Passes the items before and after the change, so a listener can compare the two sets.
    /// </summary>
    public delegate void DeviceTreeSubItemCollectionChanged(IEnumerable<IConfigItem> oldItems, IEnumerable<IConfigItem> newItems);

    public interface IDeviceTreeModel
    {
        event DeviceTreeBeginChange BeginChange;
        event DeviceTreeEndChange EndChange;
        event DeviceTreeItemInformationChanged ItemInformationChanged;
        event DeviceTreeOperationStateChanged OperationStateChanged;
        event DeviceTreeChangesPendingChanged ChangesPendingChanged;
        event DeviceTreeSubItemCollectionChanged SubItemCollectionChanged;

        IConfigItem RootItem { get; }

        void AddHostItem(string hostAddress);
        void RemoveItem(IConfigItem item);      
    }
}
