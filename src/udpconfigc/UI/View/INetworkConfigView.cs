using System.Net;
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for the network-config view class.
	/// </summary>
	public interface INetworkConfigView : IView<INetworkConfigPresenter>, IConfigView {
		/// <summary>
		/// Set and get the IPv4 address configured for eth0.
		/// </summary>
		IPAddress Eth0IpV4Address { get; set; }
		/// <summary>
		/// Set and get the IPv4 netmask configured for eth0.
		/// </summary>
		IPAddress Eth0IpV4Netmask { get; set; }
		/// <summary>
		/// Set and get the IPv4 gateway configured for eth0.
		/// </summary>
		IPAddress Eth0IpV4Gateway { get; set; }
		/// <summary>
		/// Set and get whether the change IPv4 command is enabled or not.
		/// </summary>
		bool ChangeEnabled { get; set; }
		/// <summary>
		/// Set and get whether the launch browser command is enabled or not.
		/// </summary>
		bool LaunchBrowserEnabled { get; set; }
		/// <summary>
		/// Set and get the configuration accessibility.
		/// </summary>
		NetworkConfigAccessibility Accessibility { get; set; }
	}
}
