/*
 * Base for presenters that talk to a device through the service; each instance creates its own
 * service object and gives subclasses the item's serial.
 */
using com.priroza.udpconfigc.Services;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public abstract class UdpConfPresenter : ConfigPresenter
	{
		protected UdpConfCService udpConfService;
		private   IUdpConfItem    udpConfigItem;

		public UdpConfPresenter( IPresenterFactory presenterfactory, IConfigView view, IUdpConfItem configItem ) :
			base( presenterfactory, view, configItem )
		{
			udpConfService = new UdpConfCService();
			udpConfigItem  = configItem;
		}

		protected string Serial
		{
			get { return udpConfigItem.Serial; }
		}
	}
}
