/*
 * Connects the device tree model to its view and to the main presenter. Model events become
 * whole-tree refreshes, single-item refreshes or selection changes. Between the model's
 * BeginChange and EndChange, and while no view exists, these are queued in fields and replayed at
 * EndChange, where a pending whole-tree refresh replaces the queued item refreshes. Selection and
 * deselection in the view are passed on to the main presenter, and removed items are reported to
 * it so it can drop their pages.
 */
using System;
using System.Collections.Generic;
using com.priroza.udpconfigc.UI.Model;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class DeviceTreePresenter : Presenter, IDeviceTreePresenter
	{
		private IDeviceTreeModel model;
		private IDeviceTreeView view;
		private IMainPresenter mainPresenter;

		public DeviceTreePresenter(IPresenterFactory factory, IDeviceTreeView view, IDeviceTreeModel model, IMainPresenter mainPresenter) : base(factory)
		{
			this.model = model;
			this.view = view;
			this.mainPresenter = mainPresenter;

			this.model.BeginChange += new DeviceTreeBeginChange(Model_BeginChange);
			this.model.EndChange += new DeviceTreeEndChange(Model_EndChange);
			this.model.ItemInformationChanged += new DeviceTreeItemInformationChanged(model_ItemInformationChanged);
			this.model.ChangesPendingChanged += new DeviceTreeChangesPendingChanged(model_ChangesPendingChanged);
			this.model.OperationStateChanged += new DeviceTreeOperationStateChanged(model_OperationStateChanged);
			this.model.SubItemCollectionChanged += new DeviceTreeSubItemCollectionChanged(model_SubItemCollectionChanged);

			UpdateTreeView();
		}

		public override void LocalizationChanged()
		{
			UpdateTreeView();
		}

		public override void ViewDisposed()
		{
			// From here on, updates are only queued, and Model_EndChange flushes nothing while the
			// view is null.
			view = null;
		}

		private void Model_BeginChange()
		{
			deferUpdate = true;
		}

		private void Model_EndChange()
		{
			if (view != null)
			{
				// A whole-tree refresh already redraws every item, so the queued item refreshes
				// are dropped unused.
				if (pendingTreeUpdate)
				{
					view.UpdateTree(model.RootItem);
					pendingTreeUpdate = false;
					pendingConfigItemUpdates.Clear();
				}
				else if (pendingConfigItemUpdates.Count > 0)
				{
					foreach (IConfigItem item in pendingConfigItemUpdates)
					{
						view.UpdateTreeItem(item);
					}
					pendingConfigItemUpdates.Clear();
				}

				if (pendingSelectedConfigItem != null)
				{
					view.SelectedTreeItem = pendingSelectedConfigItem;
					pendingSelectedConfigItem = null;
				}

				// Reset only when a view exists; without one, every update queues anyway.
				deferUpdate = false;
			}
		}

		/// <summary>
		/// True between the model's BeginChange and EndChange.
		/// </summary>
		private bool deferUpdate = false;
		private bool pendingTreeUpdate = false;

		/// <summary>
		/// Holds each item at most once, in the order of its latest change.
		/// </summary>
		private List<IConfigItem> pendingConfigItemUpdates = new List<IConfigItem>();
		/// <summary>
		/// Only the last requested selection is kept.
		/// </summary>
		private IConfigItem pendingSelectedConfigItem = null;

		private void UpdateTreeView()
		{
			if (view == null || deferUpdate)
			{
				pendingTreeUpdate = true;
				return;
			}
			view.UpdateTree(model.RootItem);
		}

		private void UpdateTreeItemView(IConfigItem configItem)
		{
			if (view == null || deferUpdate)
			{
				// Removing before adding moves a repeated item to the end; for example, updates A,
				// B, A queue as B, A.
				if (pendingConfigItemUpdates.Contains(configItem))
				{
					pendingConfigItemUpdates.Remove(configItem);
				}
				pendingConfigItemUpdates.Add(configItem);
				return;
			}
			view.UpdateTreeItem(configItem);
		}

		private void UpdateSelectedTreeItem(IConfigItem configItem)
		{
			if (view == null || deferUpdate)
			{
				pendingSelectedConfigItem = configItem;
				return;
			}
			view.SelectedTreeItem = configItem;
		}

		private void model_SubItemCollectionChanged(IEnumerable<IConfigItem> oldItems, IEnumerable<IConfigItem> newItems)
		{
			// Old items are reported to the main presenter only after the tree refresh has been
			// issued or queued.
			UpdateTreeView();

			if (oldItems != null)
			{
				foreach (IConfigItem removedItem in oldItems)
				{
					mainPresenter.ItemRemoved(removedItem);
				}
			}

			if (view != null)
			{
				// The current selection may have become a parent whose sub-item should be selected
				// instead.
				AutoSelectFirstSubItemIfItemIsNotSelectable(view.SelectedTreeItem);
			}
		}

		private void model_ItemInformationChanged(IConfigItem configItem)
		{
			UpdateTreeItemView(configItem);
		}

		private void model_OperationStateChanged(IConfigItem configItem, ConfigItemOperationState operationState)
		{
			UpdateTreeItemView(configItem);
		}

		private void model_ChangesPendingChanged(IConfigItem configItem, bool changesPending)
		{
			UpdateTreeItemView(configItem);
		}

		public void NewItemSelected(IConfigItem item)
		{
			// When the selection is redirected to a sub-item, the main presenter is not told about
			// the original item.
			if (!AutoSelectFirstSubItemIfItemIsNotSelectable(item))
			{
				mainPresenter.NewItemSelected(item);
			}
		}

		public bool ItemDeselected(IConfigItem item)
		{
			// False means the user kept unsaved changes, and the switch to the other item should
			// be refused.
			return mainPresenter.ItemDeselected(item);
		}

		private bool IsItemSelectable(IConfigItem item)
		{
			return true;
		}

		private bool AutoSelectFirstSubItemIfItemIsNotSelectable(IConfigItem item)
		{
			if (view == null)
				return false;

			if ((item != null) && (!IsItemSelectable(item)) && (item.SubItems.Count > 0))
			{
				IConfigItem[] items = item.SubItems.ToArray();
				// Sorts by Name with string.CompareTo; for example, sub-items named "b" and "a"
				// lead to "a" being selected.
				Array.Sort(items, delegate(IConfigItem i1, IConfigItem i2) { return i1.Name.CompareTo(i2.Name); });
				UpdateSelectedTreeItem(items[0]);
				return true;
			}

			return false;
		}

		public void AddingHostItem(string hostAddress)
		{
			model.AddHostItem(hostAddress);
		}

		public void RemovingItem(IConfigItem item)
		{
			// Walks up the parents to the nearest HostConfigItem, so removing any item below a
			// host removes the whole host; if there is no host above it, the item itself is
			// removed.
			for (IConfigItem nextItem = item; nextItem != null; nextItem = nextItem.ParentItem)
			{
				if (nextItem != null && nextItem is HostConfigItem)
				{
					item = nextItem;
					break;
				}
			}

			model.RemoveItem(item);
		}

		public bool IsItemRemovable(IConfigItem item)
		{
			return mainPresenter.IsItemRemovable(item);
		}
	}
}
