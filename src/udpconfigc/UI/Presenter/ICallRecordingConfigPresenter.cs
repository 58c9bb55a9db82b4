namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all presenter classes.
	/// </summary>
	public interface ICallRecordingConfigPresenter : IPresenter {
		/// <summary>
		/// React to view event 'LaunchConfigToolClicked'.
		/// </summary>
		void LaunchConfigToolClicked();
		/// <summary>
		/// React to view event 'LaunchCallBrowserClicked'.
		/// </summary>
		void LaunchCallBrowserClicked();
		/// <summary>
		/// React to view event 'DownloadClientInstallerClicked'.
		/// </summary>
		void DownloadClientInstallerClicked();
	}
}
