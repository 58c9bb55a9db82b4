namespace com.priroza.udpconfigc
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    public class ConfigItemCollection : ObservableCollection<IConfigItem>, IConfigItemCollection
    {
        private IConfigItem parent;

        public ConfigItemCollection(IConfigItem parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Parents are set and discovery started before base raises CollectionChanged, so listeners
        /// see fully attached items. Removed items stop discovery before losing their parent. A
        /// moved item stays in the collection as it is.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.Action != NotifyCollectionChangedAction.Move)
            {
                foreach (object newItem in e.NewItems)
                {
                    var item = newItem as ConfigItem;
                    if (item != null)
                    {
                        item.ParentItem = parent;
                        item.StartSubItemDiscovery();
                    }
                }
            }

            if (e.OldItems != null && e.Action != NotifyCollectionChangedAction.Move)
            {
                foreach (object oldItem in e.OldItems)
                {
                    var item = oldItem as ConfigItem;
                    if (item != null)
                    {
                        item.StopSubItemDiscovery();
                        item.ParentItem = null;
                    }
                }
            }

            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Clear raises a Reset that carries no old items, so the items are detached here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in Items.OfType<ConfigItem>())
            {
                item.StopSubItemDiscovery();
                item.ParentItem = null;
            }

            base.ClearItems();
        }

        /// <summary>
        /// Children of the item are removed first, depth first, so each one stops discovery and is
        /// unparented. If the item is not a direct child, each subtree is searched and the search
        /// stops at the first hit.
        /// </summary>
        public bool RecursiveRemove(IConfigItem item)
        {
            bool removed = false;

            // Remove all our children.
            foreach (var i in new List<IConfigItem>(item.SubItems))
            {
                item.SubItems.RecursiveRemove(i);
            }

            // Remove ourself.
            removed = Remove(item);

            // If we haven't found it yet, ask our children to remove it.
            if (!removed)
            {
                foreach (IConfigItem i in Items)
                {
                    if (i.SubItems.RecursiveRemove(item))
                    {
                        removed = true;
                        break;
                    }
                }
            }
            return removed;
        }

        public IConfigItem[] ToArray()
        {
            IConfigItem[] retval = new IConfigItem[Items.Count];
            Items.CopyTo(retval, 0);
            return retval;
        }
    }
}
