namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all presenter classes.
	/// </summary>
	public interface IDeviceTreePresenter : IPresenter {
		/// <summary>
		/// React to the UI event 'ItemDeselected', i.e. a config-item just becomes deselected. Return false, if the deselect-action should be cancelled.
		/// </summary>
		bool ItemDeselected(IConfigItem item);
		/// <summary>
		/// React to the UI event 'NewItemSelected', i.e. a different config-item just became selected.
		/// </summary>
		void NewItemSelected(IConfigItem item);
		/// <summary>
		/// React to the UI event 'AddingHostItem' for the given host address (i.e. either IP-address or host DNS name).
		/// </summary>
		void AddingHostItem(string hostAddress);
		/// <summary>
		/// React to the UI event 'RemovingItem'.
		/// </summary>
		void RemovingItem(IConfigItem item);
		/// <summary>
		/// Return 'true' if the given config-item may be removed in the UI; otherwise return 'false'.
		/// </summary>
		bool IsItemRemovable(IConfigItem item);
	}
}
