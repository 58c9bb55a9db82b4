using System.Collections.Generic;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	/// <summary>
	/// Keeps one config presenter per item id, built on first selection and reused until the item
	/// is removed.
	/// </summary>
	public class MainPresenter : Presenter, IMainPresenter
	{
		private ConfigPresenter currentConfigPresenter;
		private IMainView view;
		private IDeviceTreePresenter deviceTreePresenter;
		private Dictionary<string, ConfigPresenter> configPresenters = new Dictionary<string, ConfigPresenter>();

		public MainPresenter(IPresenterFactory factory, IMainView view) : base(factory)
		{
			this.view = view;
			this.deviceTreePresenter = Factory.CreateDeviceTreePresenter(this);
		}

		public override void ViewDisposed()
		{
			view = null;
		}

		/// <summary>
		/// The view has reset the heading to the program's name: the current page's title goes
		/// back in the new language.
		/// </summary>
		public override void LocalizationChanged()
		{
			if (view != null && currentConfigPresenter != null)
			{
				view.ConfigTitle = currentConfigPresenter.Title;
			}
		}

		public bool ItemDeselected(IConfigItem item)
		{
			bool cancelRequest = false;

			// ask if the changes shall be discarded, if there are any...
			if (view != null && currentConfigPresenter != null && currentConfigPresenter.ChangesPending)
			{
				// Answering No keeps the current page; any other answer discards its pending
				// changes.
				if (view.ShowMessageBox(L.sOf("Question"), L.sOf("You have unsaved changes on the current configuration page. Do you still want to switch to another page and discard the changes?"), MessageBoxIconType.Question, MessageBoxAnswer.Yes | MessageBoxAnswer.No, MessageBoxAnswer.Yes) == MessageBoxAnswer.No) cancelRequest = true;
				else currentConfigPresenter.DiscardChanges();
			}

			return !cancelRequest;
		}

		public void NewItemSelected(IConfigItem item)
		{
			ConfigPresenter configPresenter = null;

			if (item != null)
			{
				// first, search for the config presenter and create it if not found...
				if (!configPresenters.TryGetValue(item.Id, out configPresenter))
				{
					// Item types without a page, or presenters that are not a ConfigPresenter,
					// leave no page and no title change.
					IPresenter presenter = Factory.CreateConfigPresenter(item);
					if (presenter != null)
					{
						configPresenter = presenter as ConfigPresenter;
					}
					if (configPresenter != null)
					{
						// Init runs before the presenter is cached, so a throwing Init leaves
						// nothing cached for that id.
						configPresenter.Init();
						configPresenters.Add(item.Id, configPresenter);
					}
				}

				// next, if there is a config presenter, activate it...
				if (configPresenter != null)
				{
					configPresenter.Activate();
					if (view != null)
					{
						view.ConfigTitle = configPresenter.Title;
					}
				}
			}

			// remember current presenter...
			currentConfigPresenter = configPresenter;
		}

		/// <summary>
		/// Disposes the cached page of a removed item and resets the title, even when another page
		/// is showing.
		/// </summary>
		public void ItemRemoved(IConfigItem item)
		{
			if (item != null)
			{
				ConfigPresenter configPresenter;
				if (configPresenters.TryGetValue(item.Id, out configPresenter))
				{
					configPresenters.Remove(item.Id);
					configPresenter.Dispose();
					if (view != null)
					{
						view.ConfigTitle = L.sOf("Appliance Finder");
					}
				}
			}
		}

		public bool IsItemRemovable(IConfigItem item)
		{
			return true;
		}
	}
}
