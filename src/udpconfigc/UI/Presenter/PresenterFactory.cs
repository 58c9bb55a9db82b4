/*
 * Builds each presenter together with its view. The view comes from the view factory, the
 * presenter is constructed with it, and only then is the view's Presenter set, so the view has no
 * presenter while the presenter's constructor runs. Config presenters are chosen by the item's
 * ItemType.
 */
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class PresenterFactory : IPresenterFactory
	{
		public PresenterFactory(IViewFactory viewFactory)
		{
			this.viewFactory = viewFactory;
		}

		public IMainPresenter CreateMainPresenter()
		{
			IMainView view = viewFactory.CreateMainView();
			this.mainPresenter = new MainPresenter(this, view);
			// Linking the view back to its presenter comes last, after the constructor has run.
			view.Presenter = this.mainPresenter;
			return this.mainPresenter;
		}

		public IDeviceTreePresenter CreateDeviceTreePresenter(IMainPresenter mainPresenter)
		{
			IDeviceTreeView view = viewFactory.CreateDeviceTreeView();
			// Each tree presenter gets a new model of its own.
			IDeviceTreePresenter presenter = new DeviceTreePresenter(this, view, new Model.DeviceTreeModel(), mainPresenter);
			view.Presenter = presenter;
			return presenter;
		}

		public IPresenter CreateConfigPresenter(IConfigItem configItem)
		{
			IPresenter presenter = null;
			switch (configItem.ItemType)
			{
				case ConfigItemType.Host:
					presenter = this.CreateHostConfigPresenter(configItem as HostConfigItem);
					break;
				case ConfigItemType.NetworkSettings:
					presenter = this.CreateNetworkConfigPresenter(configItem as NetworkConfigItem);
					break;
				case ConfigItemType.CallRecording:
					presenter = this.CreateCallRecordingConfigPresenter(configItem as CallRecordingConfigItem);
					break;
			}
			return presenter;
		}

		#region private stuff

		IViewFactory viewFactory;
		/// <summary>
		/// Set by CreateMainPresenter to the last main presenter it built.
		/// </summary>
		IMainPresenter mainPresenter;

		private IHostConfigPresenter CreateHostConfigPresenter(HostConfigItem configItem)
		{
			IHostConfigView view = viewFactory.CreateHostConfigView();
			IHostConfigPresenter presenter = new HostConfigPresenter(this, view, configItem);
			view.Presenter = presenter;
			return presenter;
		}

		private INetworkConfigPresenter CreateNetworkConfigPresenter(NetworkConfigItem configItem)
		{
			INetworkConfigView view = viewFactory.CreateNetworkConfigView();
			INetworkConfigPresenter presenter = new NetworkConfigPresenter(this, view, configItem);
			view.Presenter = presenter;
			return presenter;
		}

		private ICallRecordingConfigPresenter CreateCallRecordingConfigPresenter(CallRecordingConfigItem configItem)
		{
			ICallRecordingConfigView view = viewFactory.CreateCallRecordingConfigView();
			ICallRecordingConfigPresenter presenter = new CallRecordingConfigPresenter(this, view, configItem);
			view.Presenter = presenter;
			return presenter;
		}

		#endregion
	}
}
