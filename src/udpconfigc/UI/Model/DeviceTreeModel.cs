/*
 * Wraps a RootConfigItem tree for a UI and re-raises the tree's item events as the model's own
 * events. It also keeps a list of manually added host addresses, saved as XML under the
 * application data folder. The constructor subscribes to the root, loads the saved hosts (seeding
 * "localhost" when the file or folder is missing), adds each one to the root, and then starts
 * sub-item discovery. When the root reports sub-items added or removed, handlers are attached to
 * or detached from those whole subtrees, so changes in nested items reach listeners. Adding or
 * removing a host updates both the tree and the file, and disposal stops discovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

namespace com.priroza.udpconfigc.UI.Model
{
  public class DeviceTreeModel : IDeviceTreeModel, IDisposable
  {
    #region public events
    public event DeviceTreeBeginChange BeginChange;
    public event DeviceTreeEndChange EndChange;
    public event DeviceTreeItemInformationChanged ItemInformationChanged;
    public event DeviceTreeOperationStateChanged OperationStateChanged;
    public event DeviceTreeChangesPendingChanged ChangesPendingChanged;
    public event DeviceTreeSubItemCollectionChanged SubItemCollectionChanged;
    #endregion // public events

    private RootConfigItem rootItem;
    private List<string> manualHostList = new List<string>();
    /// <summary>
    /// Computed once per process; the "udpconfc" folder under it is created by SaveManualHostList
    /// if it is missing.
    /// </summary>
    private static string hostsConfigFile = Path.Combine(Path.Combine(Constants.CompanyApplicationDataFolder, "udpconfc"), "hosts.xml");
    #region Ctors
    public DeviceTreeModel()
    {
      this.rootItem = new RootConfigItem();
      this.rootItem.ItemInformationBeginChange += RootItem_ItemInformationBeginChange;
      this.rootItem.ItemInformationEndChange += RootItem_ItemInformationEndChange;
      // The root's own item changes go through the same handlers as sub-items, but only the root's
      // begin and end notifications become BeginChange and EndChange.
      this.rootItem.ItemInformationChanged += configItem_ItemInformationChanged;
      this.rootItem.ChangesPendingChanged += configItem_ChangesPendingChanged;
      this.rootItem.OperationStateChanged += configItem_OperationStateChanged;
      this.rootItem.SubItemCollectionChanged += configItem_SubItemCollectionChanged;
      this.LoadManualHostList();
      // Each host added restarts the scan; with no host in the list, this starts it.
      this.rootItem.StartSubItemDiscovery();
    }

    void RootItem_ItemInformationBeginChange(object sender)
    {
      this.OnBeginChange();
    }

    void RootItem_ItemInformationEndChange(object sender)
    {
      this.OnEndChange();
    }

    /// <summary>
    /// Detaching comes before attaching, so an item listed in both OldItems and NewItems ends up
    /// with exactly one subscription.
    /// </summary>
    void configItem_SubItemCollectionChanged(object sender, SubItemCollectionChangedEventArgs e)
    {
      this.UnregisterEventHandlers(e.OldItems);
      this.RegisterEventHandlers(e.NewItems);
      // A missing collection is passed on as null, not as an empty sequence, so subscribers must
      // check both arguments.
      this.OnSubItemCollectionChanged(e.OldItems == null ? null : e.OldItems.Cast<IConfigItem>(), e.NewItems == null ? null : e.NewItems.Cast<IConfigItem>());
    }

    private void RegisterEventHandlers(IEnumerable<ConfigItem> items)
    {
      if( items != null)
      {
        foreach(var item in items)
        {
          item.ItemInformationChanged += configItem_ItemInformationChanged;
          item.ChangesPendingChanged += configItem_ChangesPendingChanged;
          item.OperationStateChanged += configItem_OperationStateChanged;
          // Recurses depth-first over a ToArray snapshot of SubItems; Cast throws
          // InvalidCastException if any sub-item is not a ConfigItem.
          this.RegisterEventHandlers(item.SubItems.ToArray().Cast<ConfigItem>());
        }
      }
    }

    private void UnregisterEventHandlers(IEnumerable<ConfigItem> items)
    {
      if (items != null)
      {
        foreach (var item in items)
        {
          // Children are detached before their parent, the reverse of the attach order.
          this.UnregisterEventHandlers(item.SubItems.ToArray().Cast<ConfigItem>());
          item.ItemInformationChanged -= configItem_ItemInformationChanged;
          item.ChangesPendingChanged -= configItem_ChangesPendingChanged;
          item.OperationStateChanged -= configItem_OperationStateChanged;
        }
      }
    }

    private void configItem_ItemInformationChanged(object sender)
    {
      // Senders that are not IConfigItem are dropped without raising anything; the two handlers
      // below follow the same rule.
      var item = sender as IConfigItem;
      if(item != null)
      {
        this.OnItemInformationChanged(item);
      }
    }

    private void configItem_OperationStateChanged(object sender, OperationStateChangedEventArgs e)
    {
      var item = sender as IConfigItem;
      if (item != null)
      {
        this.OnOperationStateChanged(item, e.OperationState);
      }
    }

    private void configItem_ChangesPendingChanged(object sender, ChangesPendingChangedEventArgs e)
    {
      var item = sender as IConfigItem;
      if(item != null)
      {
        this.OnChangesPendingChanged(item, e.ChangesPending);
      }
    }

    private void OnBeginChange()
    {
      // Each On method raises its event only when a handler is attached, because invoking an event
      // with no subscribers would throw NullReferenceException.
      if (this.BeginChange != null)
      {
        this.BeginChange();
      }
    }

    private void OnEndChange()
    {
      if (this.EndChange != null)
      {
        this.EndChange();
      }
    }

    private void OnItemInformationChanged(IConfigItem configItem)
    {
      if(this.ItemInformationChanged != null)
      {
        this.ItemInformationChanged(configItem);
      }
    }

    private void OnOperationStateChanged(IConfigItem configItem, ConfigItemOperationState operationState)
    {
      if(this.OperationStateChanged != null)
      {
        this.OperationStateChanged(configItem, operationState);
      }
    }

    private void OnChangesPendingChanged(IConfigItem configItem, bool changesPending)
    {
      if(this.ChangesPendingChanged != null)
      {
        this.ChangesPendingChanged(configItem, changesPending);
      }
    }

    private void OnSubItemCollectionChanged(IEnumerable<IConfigItem> oldItems, IEnumerable<IConfigItem> newItems)
    {
      if (this.SubItemCollectionChanged != null)
      {
        this.SubItemCollectionChanged(oldItems, newItems);
      }
    }
    #endregion // Ctors

    #region Host address list management
    private void AddHostAddressToManualHostList(String hostAddress)
    {
      // Duplicates are ignored, so the file is not rewritten. The comparison is exact and
      // case-sensitive, so "Localhost" and "localhost" are both kept.
      if (!this.manualHostList.Contains(hostAddress))
      {
        this.manualHostList.Add(hostAddress);
        this.SaveManualHostList();
      }
    }

    private void RemoveHostAddressFromManualHostList(String hostAddress)
    {
      if (this.manualHostList.Contains(hostAddress))
      {
        this.manualHostList.Remove(hostAddress);
        this.SaveManualHostList();
      }
    }
    #endregion // Host address list management

    #region Persistence management
    private void LoadManualHostList()
    {
      try
      {
        XmlDocument document = new XmlDocument();
        document.Load(DeviceTreeModel.hostsConfigFile);

        // Only direct children of the root element named "host" that carry a "name" attribute
        // count. Other nodes are skipped, and repeated names are added again without a duplicate
        // check.
        for (var node = document.DocumentElement.FirstChild; node != null; node = node.NextSibling)
        {
          if (node.Name == "host")
          {
            if (node.Attributes["name"] != null)
            {
              this.manualHostList.Add(node.Attributes["name"].Value);
              this.rootItem.AddManualHostConfigItem(node.Attributes["name"].Value);
            }
          }
        }
      }
      catch (FileNotFoundException)
      {
        // No problem, we  assume that there are no hosts yet and add localhost only.
        this.manualHostList.Add("localhost");
        this.rootItem.AddManualHostConfigItem("localhost");
        // Saving right away writes the file, so the next start reads localhost from disk instead
        // of taking this branch again.
        this.SaveManualHostList();
      }
      catch (DirectoryNotFoundException)
      {
        // No problem, we  assume that there are no hosts yet and add localhost only.
        this.manualHostList.Add("localhost");
        this.rootItem.AddManualHostConfigItem("localhost");
        this.SaveManualHostList();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Rewrites the whole file from the in-memory list in list order; two entries produce a hosts
    /// element with two host children. Failures are swallowed, so after a failed write the list and
    /// the file disagree until the next successful save.
    /// </summary>
    private void SaveManualHostList()
    {
      try
      {
        // Enter data into sink and save it.
        XmlDocument document = new XmlDocument();
        document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
        document.AppendChild(document.CreateElement("hosts"));
        foreach (var entry in this.manualHostList)
        {
          var node = document.DocumentElement.AppendChild(document.CreateElement("host"));
          node.Attributes.Append(document.CreateAttribute("name")).Value = entry;
        }
        // Creating the folder here lets the save after DirectoryNotFoundException succeed.
        if (!Directory.Exists(Path.GetDirectoryName(DeviceTreeModel.hostsConfigFile)))
        {
          Directory.CreateDirectory(Path.GetDirectoryName(DeviceTreeModel.hostsConfigFile));
        }
        document.Save(DeviceTreeModel.hostsConfigFile);
      }
      catch
      {
      }
    }
    #endregion // Persistence management
    #region IDeviceTreeModel
    public IConfigItem RootItem
    {
      get { return this.rootItem; }
    }
    /// <summary>
    /// The tree call runs even when the address is already in the list; what happens then depends
    /// on AddManualHostConfigItem.
    /// </summary>
    public void AddHostItem(String hostAddress)
    {
      this.AddHostAddressToManualHostList(hostAddress);
      this.rootItem.AddManualHostConfigItem(hostAddress);
    }

    public void RemoveItem(IConfigItem item)
    {
      // Every item is passed to the tree for removal, but only a HostConfigItem is also dropped
      // from the saved list, matched by its HostAddress.
      this.rootItem.RemoveManualConfigItem(item);
      var host = item as HostConfigItem;
      if(host != null)
      {
        this.RemoveHostAddressFromManualHostList(host.HostAddress);
      }
    }

    #endregion // IDeviceTreeModel

    #region IDisposable
    private bool disposed = false;
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// The disposing flag is not consulted, so the finalizer path also stops discovery; the
    /// disposed guard turns repeat calls into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if(!this.disposed)
      {
        this.rootItem.StopSubItemDiscovery();
        this.disposed = true;
      }
    }
    ~DeviceTreeModel()
    {
      this.Dispose(false);
    }
    #endregion // IDisposable
  }
}
