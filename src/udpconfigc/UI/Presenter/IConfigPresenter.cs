namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all config item presenter classes.
	/// </summary>
	public interface IConfigPresenter {
		/// <summary>
		/// Return the title of the presenter that can be displayed in the UI (e.g. as a dialog title).
		/// </summary>
		string Title { get; }
		/// <summary>
		/// Return the config item backing this presenter.
		/// </summary>
		IConfigItem ConfigItem { get; }
		/// <summary>
		/// Return whether the config values are changed AND pending (i.e. not yet applied).
		/// </summary>
		bool ChangesPending { get; }
		/// <summary>
		/// Initialize the instance. May return in error state.
		/// </summary>
		void Init();
		/// <summary>
		/// React to the UI event 'Activated', i.e. the config item associated with this presenter has been selected or activated. May return in error state.
		/// </summary>
		void Activate();
		/// <summary>
		/// Completely load the model for internal use and UI presentation. May return in error state.
		/// </summary>
		void LoadModel();
		/// <summary>
		/// React to the UI event 'Removed', i.e. the config item associated with this presenter has been removed.
		/// </summary>
		void Remove();
		/// <summary>
		/// React to the UI event 'DiscardChanges' / prepare for the UI event 'ConfigApplied'. May return in error state.
		/// </summary>
		void DiscardChanges();
	}
}
