namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for all config-item views.
	/// </summary>
	public interface IConfigView : IViewBase {
		/// <summary>
		/// Actviate the UI element to display the config item associated with this view.
		/// </summary>
		void Activate();
		/// <summary>
		/// Remove the element from the UI.
		/// </summary>
		void Remove();
		/// <summary>
		/// Get and set whether the config item is in 'locked' mode.
		/// </summary>
		bool Locked { get; set; }
		/// <summary>
		/// Get and set whether the config item is in 'invalid' mode.
		/// </summary>
		bool Invalid { get; set; }
		/// <summary>
		/// Get and set whether the config item is in 'processing' mode.
		/// </summary>
		bool Processing { get; set; }
		/// <summary>
		/// Get and set the progress message to be displayed, if the config item is in 'processing' mode.
		/// </summary>
		string ProgressMessage { get; set; }
	}
}
