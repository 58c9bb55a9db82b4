/*
 * Base tree node for configuration items. Each ConfigItem owns a ConfigItemCollection of children,
 * and that collection sets a child's parent when it is added. Additions and removals anywhere
 * below a node bubble up through every ancestor's SubItemCollectionChanged. OperationState and
 * ChangesPending raise their events only on a real change. An ancestor's operation-state event is
 * re-raised by each descendant in turn. UdpConfItem adds a serial and an AgingPassword to a node,
 * and the event-args classes carry the value current when they were raised.
 */
namespace com.priroza.udpconfigc
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Base for items that carry a device serial and an AgingPassword object; the password
    /// reference is fixed at construction.
    /// </summary>
    public abstract class UdpConfItem : ConfigItem, IUdpConfItem
    {
        protected UdpConfItem(string serial, AgingPassword password)
        {
            Serial = serial;
            Password = password;
        }

        public string Serial { get; set; }
        public AgingPassword Password { get; private set; }
    }

    public class OperationStateChangedEventArgs : EventArgs
    {
        ConfigItemOperationState operationState = ConfigItemOperationState.Idle;

        public OperationStateChangedEventArgs(ConfigItemOperationState operationState)
        {
            this.operationState = operationState;
        }

        public ConfigItemOperationState OperationState { get { return operationState; } }
    }

    public class ChangesPendingChangedEventArgs : EventArgs
    {
        bool changesPending = false;

        public ChangesPendingChangedEventArgs(bool changesPending)
        {
            this.changesPending = changesPending;
        }

        public bool ChangesPending { get { return changesPending; } }
    }

    public class SubItemCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Either list is null when the change added or removed nothing of that kind.
        /// </summary>
        public IEnumerable<ConfigItem> NewItems { get; set; }
        public IEnumerable<ConfigItem> OldItems { get; set; }
    }

    /// <summary>
    /// Subclasses supply Id, Name and ItemType. Parent links and child-event wiring are handled
    /// here and through the owned collection.
    /// </summary>
    public abstract class ConfigItem : IConfigItem
    {
        public abstract string Id { get; }
        public abstract string Name { get; }
        public abstract ConfigItemType ItemType { get; }

        public event ItemInformationChangedEventHandler ItemInformationChanged = null;
        public event OperationStateChangedEventHandler OperationStateChanged = null;
        public event ChangesPendingChangedEventHandler ChangesPendingChanged = null;
        public event SubItemCollectionChangedEventHandler SubItemCollectionChanged = null;

        ConfigItemOperationState operationState = ConfigItemOperationState.Idle;
        bool changesPending = false;
        ConfigItem parent = null;
        ConfigItemCollection subItems;
        private string parentIdPrefix = String.Empty;

        /// <summary>
        /// The collection gets this item as its parent, so adding to SubItems attaches the child to
        /// this node.
        /// </summary>
        protected ConfigItem()
        {
            subItems = new ConfigItemCollection(this);
            subItems.CollectionChanged += subItems_CollectionChanged;
        }

        /// <summary>
        /// The setter ignores assignments of the current value, so OperationStateChanged fires only
        /// on a transition.
        /// </summary>
        public ConfigItemOperationState OperationState
        {
            get { return operationState; }
            set
            {
                if (operationState != value)
                {
                    operationState = value;
                    OnOperationStateChanged();
                }
            }
        }

        protected void OnItemInformationChanged()
        {
            if (ItemInformationChanged != null)
            {
                ItemInformationChanged(this);
            }
        }

        protected void OnOperationStateChanged()
        {
            if (OperationStateChanged != null)
            {
                // The args carry this item's own state, also when the event is re-raised because a
                // parent changed.
                OperationStateChanged(this, new OperationStateChangedEventArgs(OperationState));
            }
        }

        public bool ChangesPending
        {
            get { return changesPending; }
            set
            {
                if (changesPending != value)
                {
                    changesPending = value;
                    OnChangesPendingChanged();
                }
            }
        }

        void OnChangesPendingChanged()
        {
            if (ChangesPendingChanged != null)
            {
                ChangesPendingChanged(this, new ChangesPendingChangedEventArgs(ChangesPending));
            }
        }

        ///<summary>
        ///Returns a string summarizing the settings of this config item. Shown in the configuration tree.
        ///</summary>
        public virtual string PropertiesText { get { return String.Empty; } }

        /// <summary>
        /// A value that is not a ConfigItem is stored as null. Switching parents moves the
        /// operation-state subscription, so the item only follows its current parent.
        /// </summary>
        public virtual IConfigItem ParentItem
        {
            get { return parent; }
            internal set
            {
                if (!ReferenceEquals(value, parent))
                {
                    ConfigItem newParent = value as ConfigItem;
                    if (parent != null)
                    {
                        // Unregister old event handler.
                        try
                        {
                            // Detaching from the old parent stops its state changes from reaching
                            // this item.
                            parent.OperationStateChanged -= parent_OperationStateChanged;
                        }
                        catch
                        {
                            // Parent already released us?
                        }
                    }
                    if (newParent != null)
                    {
                        newParent.OperationStateChanged += parent_OperationStateChanged;
                    }
                    parent = newParent;
                }
            }
        }

        /// <summary>
        /// Walks ParentItem links upward until it reaches a node with no parent; a detached item is
        /// its own root.
        /// </summary>
        public IConfigItem RootItem
        {
            get
            {
                IConfigItem retval = this;
                while(retval.ParentItem != null)
                {
                    retval = retval.ParentItem;
                }
                return retval;
            }
        }

        /// <summary>
        /// Re-raises this item's own event with its own state. Because every child listens to its
        /// parent, one change at the top cascades down through all descendants.
        /// </summary>
        void parent_OperationStateChanged(object sender, OperationStateChangedEventArgs e)
        {
            OnOperationStateChanged();
        }
        
        /// <summary>
        /// Caches the prefix on every read while a parent exists, so a detached item keeps its last
        /// parent's prefix. For example, a parent with Id "Host-a" gives "Host-a/".
        /// </summary>
        protected string ParentIdPrefix
        {
            get
            {
                if(ParentItem != null)
                {
                    parentIdPrefix = ParentItem.Id + "/";
                }
                return parentIdPrefix;
            }
        }

        public virtual IConfigItemCollection SubItems
        {
            get { return subItems; }
        }

        protected void OnSubItemCollectionChanged(IEnumerable<ConfigItem> newItems, IEnumerable<ConfigItem> oldItems)
        {
            if (SubItemCollectionChanged != null)
            {
                var e = new SubItemCollectionChangedEventArgs();
                e.NewItems = newItems;
                e.OldItems = oldItems;
                SubItemCollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Subscribes to each new child's sub-item event so that grandchild changes bubble up
        /// through this node, and unsubscribes removed children. The lists are copied so handlers
        /// receive plain ConfigItem sequences.
        /// </summary>
        void subItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            List<ConfigItem> newItems = null;
            List<ConfigItem> oldItems = null;

            if (e.NewItems != null)
            {
                newItems = new List<ConfigItem>();
                foreach (ConfigItem i in e.NewItems)
                {
                    i.SubItemCollectionChanged += item_SubItemCollectionChanged;
                    newItems.Add(i);
                }
            }

            if (e.OldItems != null)
            {
                oldItems = new List<ConfigItem>();
                foreach (ConfigItem i in e.OldItems)
                {
                    i.SubItemCollectionChanged -= item_SubItemCollectionChanged;
                    oldItems.Add(i);
                }
            }

            OnSubItemCollectionChanged(newItems, oldItems);
        }

        /// <summary>
        /// Forwards a descendant's change unchanged, so the root sees the original NewItems and
        /// OldItems.
        /// </summary>
        void item_SubItemCollectionChanged(object sender, SubItemCollectionChangedEventArgs e)
        {
            OnSubItemCollectionChanged(e.NewItems, e.OldItems);
        }

        /// <summary>
        /// Starts asynchronous discovery of sub-items.
        /// </summary>
        public virtual void StartSubItemDiscovery()
        {
        }

        /// <summary>
        /// Stops asynchronous discovery of sub-items.
        /// </summary>
        public virtual void StopSubItemDiscovery()
        {
        }
    }
}
