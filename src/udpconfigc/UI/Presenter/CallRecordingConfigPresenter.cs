/*
 * Drives a host's call-recording page by keeping the view's two launch buttons and its installer
 * link in step with the recording and indexing service states, and by starting external tools on
 * click. The constructor subscribes to the item's ServiceStatusChanged event and ViewDisposed
 * unsubscribes, so status changes reach the view only while it exists. Every button update first
 * tries again to create any tool object still missing, so a tool that failed to construct earlier
 * can become available later.
 */
using com.priroza.udpconfigc.Services;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class CallRecordingConfigPresenter : ConfigPresenter, ICallRecordingConfigPresenter
	{
		private CallRecordingConfigItem configItem;
		private ExternalToolService configTool;
		private ExternalToolService callBrowser;

		public CallRecordingConfigPresenter(IPresenterFactory presenterfactory, ICallRecordingConfigView view, CallRecordingConfigItem callRecordingConfigItem) : base(presenterfactory, view, callRecordingConfigItem)
		{
			// The base keeps its own reference; this typed field is what UpdateButtonEnabledStates
			// writes to, so it must be set before the call below.
			this.view = view;
			this.configItem = callRecordingConfigItem;
			callRecordingConfigItem.ServiceStatusChanged += CallRecordingConfigItem_ServiceStatusChanged;
			// Sets the initial button states, since no status event may arrive before the page is
			// shown.
			UpdateButtonEnabledStates();
		}

		public override void ViewDisposed()
		{
			// Without a view there is no button left to update.
			configItem.ServiceStatusChanged -= CallRecordingConfigItem_ServiceStatusChanged;
			view = null;
			base.ViewDisposed();
		}

		public override bool ChangesPending
		{
			// MainPresenter asks about discarding changes only when this is true, so leaving this
			// page never prompts.
			get { return false; }
		}

		public override string Title 
		{
			get
			{
				HostConfigItem host = configItem.ParentItem as HostConfigItem;
				// The format string goes through L.sOf first, so a translation must keep the {0}
				// placeholder for the host name or serial.
				return string.Format(L.sOf("{0} Call Recording"), host.HostNameOrSerial);
			}
		}

		public void DownloadClientInstallerClicked()
		{
			// Opens the call-recording settings page of the host's web admin, with the address
			// built from HostName.
			LaunchWebBrowser("http://" + configItem.HostName + "/admin/#/settings_call-recording");
		}

		public void LaunchCallBrowserClicked()
		{
			// The field stays null when the tool object could not be created, and then the click
			// does nothing.
			if (callBrowser != null)
			{
				callBrowser.StartOrActivate();
			}
		}

		public void LaunchConfigToolClicked()
		{
			if (configTool != null)
			{
				configTool.StartOrActivate();
			}
		}

		void CallRecordingConfigItem_ServiceStatusChanged(object sender, CallRecordingConfigItem.ServiceNames service, bool state)
		{
			// Status changes of any other service leave the buttons as they are.
			if (service == CallRecordingConfigItem.ServiceNames.RecordingService ||
			    service == CallRecordingConfigItem.ServiceNames.IndexingService)
			{
				UpdateButtonEnabledStates();
			}
		}

		private ICallRecordingConfigView view;

		private void UpdateButtonEnabledStates()
		{
			bool configToolEnabled = FindConfigTool();
			bool callBrowserEnabled = FindCallBrowser();

			view.LaunchConfigToolEnabled = configItem.GetServiceStatus(CallRecordingConfigItem.ServiceNames.RecordingService) && configToolEnabled;
			view.LaunchCallBrowserEnabled = configItem.GetServiceStatus(CallRecordingConfigItem.ServiceNames.IndexingService) && callBrowserEnabled;
			// The link shows unless both tool objects exist; for example, with the config tool
			// found but no call browser, it stays visible.
			view.DownloadClientInstallerVisible = !(configToolEnabled && callBrowserEnabled);
		}

		private bool FindConfigTool()
		{
			if (configTool == null)
			{
				try
				{
					// Any exception from the constructor is swallowed and leaves the field null,
					// so the next update tries again.
					configTool = new Domain.Services.CallRecordingConfigToolService(configItem.HostName, (int)CallRecordingConfigItem.ServiceNames.RecordingService);
				}
				catch { }
			}
			return configTool != null;
		}

		private bool FindCallBrowser()
		{
			if (callBrowser == null)
			{
				try
				{
					callBrowser = new Domain.Services.CallBrowserService(configItem.HostName, (int)CallRecordingConfigItem.ServiceNames.IndexingService);
				}
				catch { }
			}
			return callBrowser != null;
		}
	}
}
