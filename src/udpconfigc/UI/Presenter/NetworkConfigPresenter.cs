/*
 * Lets the user view and change a device's first IPv4 address, netmask and gateway. A load sends
 * only the serial to the service. Its callback stores the model, fills the view, passes the
 * address to the parent host item and restarts sub-item discovery on the root item. A save needs
 * an accepted password and passes the mask and address checks before discovery stops, and a
 * successful save reloads from the device. State-change events from the item and its parent host
 * recompute the accessibility shown in the view, and reload when no model is held and no load is
 * running.
 */
using System;
using System.Net;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class NetworkConfigPresenter :
		PasswordProtectedConfigPresenter,
		INetworkConfigPresenter
	{
		private INetworkConfigView view;
		private INetworkAddressesModel networkConfigModel;
		/// <summary>
		/// True from the start of a load until its callback runs, which keeps HaveValidModel true
		/// so state-change events do not start a second load meanwhile.
		/// </summary>
		private bool loadingModel;
		private NetworkConfigItem networkConfigItem;
		/// <summary>
		/// Parent host captured once so the same instance can be unsubscribed later; null when the
		/// parent is not a host item.
		/// </summary>
		private HostConfigItem hostConfig;

		public NetworkConfigPresenter( IPresenterFactory presenterfactory, INetworkConfigView view, NetworkConfigItem networkConfigItem ) :
			base( presenterfactory, view, networkConfigItem )
		{
			this.view              = view;
			this.networkConfigItem = networkConfigItem;
			// The view is already assigned, so this marks it invalid until a load delivers a
			// model.
			this.Model             = null;

			this.networkConfigItem.OperationStateChanged += new OperationStateChangedEventHandler( NetworkConfigItem_OperationStateChanged );

			this.hostConfig = this.networkConfigItem.ParentItem as HostConfigItem;
			if ( this.hostConfig != null )
			{
				this.hostConfig.OperationStateChanged += new OperationStateChangedEventHandler( HostConfigItem_OperationStateChanged );
			}
			// Sets the launch-browser state and accessibility before any event has fired; it
			// writes to the view, so the view must be assigned first.
			UpdateOperationState();
		}

		protected override void Dispose( Boolean disposing )
		{
			// The item and its host outlive a removed page: their state changes must not reload it.
			if ( disposing )
			{
				this.networkConfigItem.OperationStateChanged -= new OperationStateChangedEventHandler( NetworkConfigItem_OperationStateChanged );
				if ( this.hostConfig != null ) this.hostConfig.OperationStateChanged -= new OperationStateChangedEventHandler( HostConfigItem_OperationStateChanged );
			}
			base.Dispose( disposing );
		}

		private void HostConfigItem_OperationStateChanged( Object sender, OperationStateChangedEventArgs e )
		{
			// The host event carries the host's state, so the item's own state is read instead.
			UpdateOperationState();
			if ( ! HaveValidModel ) LoadModel();
		}
		private void NetworkConfigItem_OperationStateChanged( Object sender, OperationStateChangedEventArgs e )
		{
			UpdateOperationState( e.OperationState );
			if ( ! HaveValidModel ) LoadModel();
		}

		/// <summary>
		/// Removing a handler that is not attached has no effect, so this and Dispose can both run.
		/// </summary>
		public override void ViewDisposed()
		{
			// Without a view there is nothing left to update on a state change.
			this.networkConfigItem.OperationStateChanged -= new OperationStateChangedEventHandler( NetworkConfigItem_OperationStateChanged );
			if ( this.hostConfig != null ) this.hostConfig.OperationStateChanged -= new OperationStateChangedEventHandler( HostConfigItem_OperationStateChanged );
			this.view = null;
			base.ViewDisposed();
		}

		public override void Init()
		{
			// The change button starts off. The load request carries no password, so it does not
			// wait for an unlock.
			ChangeEnabled = false;
			LoadModel();
		}
		public override Boolean HaveValidModel
		{
			// State handlers therefore reload only when no model is held and none is loading, for
			// example after a failed load.
			get { return ( this.loadingModel || this.networkConfigModel != null ); }
		}
		public override void LoadModel()
		{
			// Loading is skipped only when the host scan reported false; null and true both allow
			// it.
			Boolean hostDetectionIndicatesConnectionPossible = true;
			HostConfigItem hostConfigItem = this.networkConfigItem.ParentItem as HostConfigItem;
			if ( hostConfigItem != null )
			{
				if ( hostConfigItem.DetectedByHostScan != null )
				{
					if ( hostConfigItem.DetectedByHostScan == false ) hostDetectionIndicatesConnectionPossible = false;
				}
			}
			if ( hostDetectionIndicatesConnectionPossible == true ) BeginLoadConfig();
		}

		private Boolean ChangeEnabled
		{
			// Enabling shows only when the view differs from the loaded model; disabling always
			// applies.
			set { this.view.ChangeEnabled = ( value ? ChangesPending : false ); }
		}
		private void UpdateOperationState( ConfigItemOperationState? operationState = null )
		{
			if ( operationState == null ) operationState = this.networkConfigItem.OperationState;

			// A null state compares as not operational.
			Boolean operable               = (( operationState == ConfigItemOperationState.Operational ) == true );
			// The browser button is on only while the item is operational and no edits are
			// unsaved.
			this.view.LaunchBrowserEnabled = ( operable && ( ChangesPending == false ));

			HostConfigItem hostConfigItem = this.networkConfigItem.ParentItem as HostConfigItem;
			// If the item is operational, the result is ServicePortAvailable, or
			// HostNotDetectedButServicePortAvailable when the host is not operational. If neither
			// is operational, it is HostNotDetectedButReachable when ping succeeded and
			// HostNotDetected otherwise. If the item is down but the host is operational, it is
			// Unknown when a ping or port 80 result is missing, HostNotReachable when both failed,
			// and ServicePortNotReachable otherwise. Without a host item, a non-operable state
			// leaves the accessibility unchanged.
			if ( operable == true )
			{
				if (( hostConfigItem != null )&&( hostConfigItem.OperationState != ConfigItemOperationState.Operational ))
				{
					this.view.Accessibility = NetworkConfigAccessibility.HostNotDetectedButServicePortAvailable;
				}
				else
				{
					this.view.Accessibility = NetworkConfigAccessibility.ServicePortAvailable;
				}
			}
			else if ( hostConfigItem != null )
			{
				if ( hostConfigItem.OperationState != ConfigItemOperationState.Operational )
				{
					if (( hostConfigItem.DetectedByPing != null )&&( hostConfigItem.DetectedByPing == true ))
					{
						this.view.Accessibility = NetworkConfigAccessibility.HostNotDetectedButReachable;
					}
					else
					{
						this.view.Accessibility = NetworkConfigAccessibility.HostNotDetected;
					}
				}
				else
				{
					// Example: ping true and port 80 false gives ServicePortNotReachable; ping
					// false and port 80 null gives Unknown.
					if (( hostConfigItem.DetectedByPing == null )||( hostConfigItem.DetectedByTcpConnectPort80 == null ))
					{
						this.view.Accessibility = NetworkConfigAccessibility.Unknown;
					}
					else if (( hostConfigItem.DetectedByPing == false )&&( hostConfigItem.DetectedByTcpConnectPort80 == false ))
					{
						this.view.Accessibility = NetworkConfigAccessibility.HostNotReachable;
					}
					else
					{
						this.view.Accessibility = NetworkConfigAccessibility.ServicePortNotReachable;
					}
				}
			}
		}

		public override Boolean ChangesPending
		{
			get
			{
				// With no loaded model there is nothing to compare, so nothing is pending.
				if ( this.networkConfigModel != null )
				{
					NetworkAddressesModel configModel = ReadModelFromView();
					if ( configModel != null )
					{
						INetworkAddressParams networkAddressParams = configModel.FirstNetworkAddress;
						if ( networkAddressParams != null )
						{
							// The loaded model's name is copied over so the view's fixed "eth0"
							// name does not count as a change.
							networkAddressParams.Name = ( this.networkConfigModel.FirstNetworkAddress == null ? null : this.networkConfigModel.FirstNetworkAddress.Name );
						}
						return ( configModel.Equals( this.networkConfigModel ) == false );
					}
				}
				return false;
			}
		}

		private INetworkAddressesModel Model
		{
			get { return this.networkConfigModel; }
			set
			{
				// With a view, a model fills the fields and clears Invalid, while null sets
				// Invalid; without a view only the field is stored.
				this.networkConfigModel = value;
				if ( this.view != null )
				{
					if ( value != null )
					{
						UpdateView( value );
						this.view.Invalid = false;
					}
					else
					{
						this.view.Invalid = true;
					}
				}
			}
		}

		private void BeginLoadConfig()
		{
			// The flag is set before Model is cleared, so HaveValidModel stays true throughout the
			// load.
			this.loadingModel = true;
			if ( this.view != null )
			{
				this.view.ProgressMessage = L.sOf( "Loading network settings..." );
				this.view.Processing      = true;
			}
			this.Model = null;
			udpConfService.BeginGetConfigParams( Serial, LoadConfigCompleted, true );
		}
		private void LoadConfigCompleted( INetworkAddressesModel configModel, Boolean isFinalResult, Exception exception )
		{
			// Every outcome first ends the busy state and the loading flag.
			if ( this.view != null ) this.view.Processing = false;
			this.loadingModel = false;
			// An exception with an empty message counts as none and falls through to the null
			// check or the success path.
			if (( exception != null )&&( String.IsNullOrEmpty( exception.Message ) == false ))
			{
				this.Model = null;
				if ( this.view != null )
				{
					this.view.ShowMessageBox( L.sOf( "Error" ),
					                          String.Format( L.sOf( "Could not load network settings from device {1} ({0})." ), exception.Message, Name ),
					                          MessageBoxIconType.Error,
					                          MessageBoxAnswer.Ok,
					                          MessageBoxAnswer.Ok );
				}
			}
			else if ( configModel == null )
			{
				this.Model = null;
				if ( this.view != null )
				{
					this.view.ShowMessageBox( L.sOf( "Error" ),
					                          String.Format( L.sOf( "Could not load network settings from device {0}." ), Name ),
					                          MessageBoxIconType.Error,
					                          MessageBoxAnswer.Ok,
					                          MessageBoxAnswer.Ok );
				}
			}
			else
			{
				this.Model = configModel;
				HostConfigItem hostConfigItem = ConfigItem.ParentItem as HostConfigItem;
				if ( hostConfigItem != null ) hostConfigItem.UpdateHostAddress( Model.FirstIpV4Address == null ? "0.0.0.0" : Model.FirstIpV4Address.ToString() );
			}
			RootConfigItem rootItem = ConfigItem.RootItem as RootConfigItem;
			// Runs for every load result, failed or not.
			if ( rootItem != null ) rootItem.StartSubItemDiscovery();
		}
		private void BeginSaveConfig( NetworkAddressesModel configModel )
		{
			if ( this.view != null )
			{
				this.view.ProgressMessage = L.sOf( "Saving network settings..." );
				this.view.Processing = true;
			}
			RootConfigItem rootItem = ConfigItem.RootItem as RootConfigItem;
			// Discovery is stopped while saving, since the device's address may change. The load
			// that follows a successful save restarts it, and so does a failed save.
			if ( rootItem != null ) rootItem.StopSubItemDiscovery();
			udpConfService.BeginSetConfigParams( Serial, Password, configModel, SaveConfigCompleted, true );
		}
		private void SaveConfigCompleted( INetworkAddressesModel configModel, Boolean isFinalResult, Exception exception )
		{
			if ( this.view != null ) this.view.Processing = false;
			// A failed save has no load to follow it, so discovery restarts here.
			RootConfigItem rootItem = ConfigItem.RootItem as RootConfigItem;

			// As with loading, an exception with an empty message falls through to the later
			// branches.
			if (( exception != null )&&( String.IsNullOrEmpty( exception.Message ) == false ))
			{
				if ( rootItem != null ) rootItem.StartSubItemDiscovery();
				if ( this.view != null )
				{
					this.view.ShowMessageBox( L.sOf( "Error" ),
					                          String.Format( L.sOf( "Could not save network settings to device {1} ({0})." ), exception.Message, Name ),
					                          MessageBoxIconType.Error,
					                          MessageBoxAnswer.Ok,
					                          MessageBoxAnswer.Ok );
				}
			}
			else if ( configModel == null )
			{
				if ( rootItem != null ) rootItem.StartSubItemDiscovery();
				if ( this.view != null )
				{
					this.view.ShowMessageBox( L.sOf( "Error" ),
					                          String.Format( L.sOf( "Could not save network settings to device {0}." ), Name ),
					                          MessageBoxIconType.Error,
					                          MessageBoxAnswer.Ok,
					                          MessageBoxAnswer.Ok );
				}
			}
			else
			{
				// The returned model is stored, then the reload clears it again and refills the
				// view from the device when it completes.
				this.Model = configModel;
				BeginLoadConfig();
			}
		}

		private void UpdateView( INetworkAddressesModel configModel )
		{
			if ( this.view != null )
			{
				// Only the first address is shown, and an empty collection leaves the fields
				// untouched.
				foreach ( NetworkAddressParams networkAddressParams in configModel.NetworkAddresses )
				{
					this.view.Eth0IpV4Address = networkAddressParams.IpV4Address;
					this.view.Eth0IpV4Netmask = networkAddressParams.IpV4Mask;
					this.view.Eth0IpV4Gateway = networkAddressParams.IpV4Gateway;
					break;
				}
			}
		}
		private NetworkAddressesModel ReadModelFromView()
		{
			// Returns null without a view; otherwise a model with one address named "eth0" built
			// from the fields.
			if ( this.view != null )
			{
				NetworkAddressesModel configModel = new NetworkAddressesModel();
				configModel.NetworkAddresses.Add( new NetworkAddressParams( "eth0",
				                                                            this.view.Eth0IpV4Address,
				                                                            this.view.Eth0IpV4Netmask,
				                                                            this.view.Eth0IpV4Gateway,
				                                                            null ));
				return configModel;
			}
			return null;
		}

		private Boolean IsValidIpV4Mask( Byte[] mask )
		{
			Boolean hasBits = false;
			foreach ( Byte b in mask )
			{
				for ( int i = 7; i >= 0; i-- )
				{
					if ( hasBits == false )
					{
						if ((( b >> i ) & 1 ) == 0 ) hasBits = true;
					}
					else
					{
						if ((( b >> i ) & 1 ) == 1 ) return false;
					}
				}
			}
			return (( hasBits == true )&&( mask[0] != 0 ));
		}
		private static Boolean IsSourceAddressOnly( Byte[] ip, Byte[] mask )
		{
			Boolean only = true;
			for ( int i = 0; i < ip.Length; i++ )
			{
				if ((( ip[i] & mask[i] ) != 0 ))
				{
					only = false;
					break;
				}
			}
			return only;
		}
		private static Boolean IsBroadcastAddress( Byte[] ip, Byte[] mask )
		{
			Boolean broadcast = true;
			for ( int i = 0; broadcast == true && ( i < ip.Length ); i++ )
			{
				if (( ~ip[i] & ~mask[i] & 0xFF ) != 0 )
				{
					broadcast = false;
					break;
				}
			}
			return broadcast;
		}
		private static Boolean IsLoopbackAddress( Byte[] ip )
		{
			return ( ip[0] == 127 );
		}
		private static Boolean IsValidIpV4( Byte[] ip, Byte[] mask )
		{
			// The byte-wise checks below index both arrays, so the lengths must match first.
			if ( ip.Length != mask.Length ) return false;
			if ( IsSourceAddressOnly( ip, mask ) == true ) return false;
			if ( IsBroadcastAddress( ip, mask ) == true ) return false;
			if ( IsLoopbackAddress( ip ) == true ) return false;	// not really necessary because ip always should be on the local network anyway
			return true;
		}
		private Boolean CheckConfigModel( NetworkAddressesModel configModel )
		{
			Boolean allOk = true;
			// Checking stops at the first failing entry with one message; the mask comes first
			// because the address test uses it.
			foreach ( INetworkAddressParams networkAddressParams in configModel.NetworkAddresses )
			{
				// netmask valid?
				if ( IsValidIpV4Mask( networkAddressParams.IpV4Mask.GetAddressBytes() ) == false )
				{
					if ( this.view != null )
					{
						this.view.ShowMessageBox( L.sOf( "Error" ),
						                          String.Format( L.sOf( "{0} is not a valid netmask." ), networkAddressParams.IpV4Mask.ToString() ),
						                          MessageBoxIconType.Error,
						                          MessageBoxAnswer.Ok,
						                          MessageBoxAnswer.Ok );
					}
					allOk = false;
					break;
				}
				// ip address and netmask ok?
				if ( IsValidIpV4( networkAddressParams.IpV4Address.GetAddressBytes(), networkAddressParams.IpV4Mask.GetAddressBytes() ) == false )
				{
					if ( this.view != null )
					{
						this.view.ShowMessageBox( L.sOf( "Error" ),
						                          String.Format( L.sOf( "{0} is not a valid IP v4 address for given netmask." ), networkAddressParams.IpV4Address.ToString() ),
						                          MessageBoxIconType.Error,
						                          MessageBoxAnswer.Ok,
						                          MessageBoxAnswer.Ok );
					}
					allOk = false;
					break;
				}
			}
			return allOk;
		}

		public void IPConfigurationChanged()
		{
			ChangeEnabled = true;
		}

		/// <summary>
		/// Overrides the base reload on a valid password, so a password change does not reload this
		/// page.
		/// </summary>
		protected override void OnPasswordChanged( Boolean haveValidPassword )
		{
			/* do nothing here */
		}

		public void ChangeClicked()
		{
			// Prompts when no password is accepted yet; the dialog's check sets PasswordIsOk.
			if ( PasswordIsOk == false ) UnlockClicked();
			if ( PasswordIsOk == true )
			{
				NetworkAddressesModel configModel = ReadModelFromView();
				// Nothing is sent without a view or when a check fails.
				if (( configModel != null )&&( CheckConfigModel( configModel ) == true ))
				{
					BeginSaveConfig( configModel );
				}
			}
			else
			{
				// Without an accepted password the device values are reloaded over the edited
				// fields.
				BeginLoadConfig();
			}
		}

		public void LaunchBrowserClicked()
		{
			// Uses the first loaded IPv4 address and does nothing if the model has none; without a
			// model it falls back to the host address.
			if ( this.Model != null )
			{
				IPAddress ipAddress = this.Model.FirstIpV4Address;
				if ( ipAddress != null )
				{
					LaunchWebBrowser( "http://" + ipAddress.ToString() + "/system/network" );
				}
			}
			else
			{
				HostConfigItem hostConfigItem = networkConfigItem.ParentItem as HostConfigItem;
				if ( hostConfigItem != null ) LaunchWebBrowser( "http://" + hostConfigItem.HostAddress + "/system/network" );
			}
		}

		private String Name
		{
			get
			{
				// Falls back to the host address when the serial is null or empty; without a host
				// item the serial is returned unchanged.
				String name = Serial;
				if ( String.IsNullOrEmpty( name ) )
				{
					HostConfigItem hostConfigItem = networkConfigItem.ParentItem as HostConfigItem;

					if ( hostConfigItem != null ) name = hostConfigItem.HostAddress;
				}
				return name;
			}
		}
		public override String Title
		{
			get { return String.Format( L.sOf( "{0} Network Settings" ), Name ); }
		}
	}
}
