namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all presenter classes.
	/// </summary>
	public interface INetworkConfigPresenter : IPresenter {
		/// <summary>
		/// React to the change of the IP-configuration in the UI.
		/// </summary>
		void IPConfigurationChanged();
		/// <summary>
		/// React to the event 'Change' pressed.
		/// </summary>
		void ChangeClicked();
		/// <summary>
		/// React to the event 'Launch Browser' pressed.
		/// </summary>
		void LaunchBrowserClicked();
	}
}
