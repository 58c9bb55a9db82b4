using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for the call-recording config view class.
	/// </summary>
	public interface ICallRecordingConfigView : IView<ICallRecordingConfigPresenter>, IConfigView {
		/// <summary>
		/// Set and get whether the config-tool launch link is enabled or not.
		/// </summary>
		bool LaunchConfigToolEnabled { get; set; }
		/// <summary>
		/// Set and get whether the call-browser launch link is enabled or not.
		/// </summary>
		bool LaunchCallBrowserEnabled { get; set; }
		/// <summary>
		/// Set and get whether the download client-installer link is visible or not.
		/// </summary>
		bool DownloadClientInstallerVisible { get; set; }
	}
}
