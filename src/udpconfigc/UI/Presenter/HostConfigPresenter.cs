/*
 * Presents a host's page: it keeps a typed view reference, clears it before the base handles view
 * disposal, titles the page "Host: " plus the item's name, and never reports pending changes.
 */
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class HostConfigPresenter : ConfigPresenter, IHostConfigPresenter
	{
		private IHostConfigView view;
		private HostConfigItem hostConfigItem;

		public HostConfigPresenter(IPresenterFactory presenterfactory, IHostConfigView view, HostConfigItem hostConfigItem) : base(presenterfactory, view, hostConfigItem)
		{
			this.view = view;
			this.hostConfigItem = hostConfigItem;
		}

		public override void ViewDisposed()
		{
			this.view = null;
			base.ViewDisposed();
		}

		public override string Title
		{
			get
			{
				return L.sOf("Host") + ": " + ConfigItem.Name;
			}
		}

		public override bool ChangesPending
		{
			get
			{
				return false;
			}
		}
	}
}
