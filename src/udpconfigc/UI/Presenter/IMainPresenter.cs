namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all presenter classes.
	/// </summary>
	public interface IMainPresenter : IPresenter {
		/// <summary>
		/// React to the UI event 'ItemDeselected', i.e. a config-item just becomes deselected. Return false, if the deselect-action should be cancelled.
		/// </summary>
		bool ItemDeselected(IConfigItem item);
		/// <summary>
		/// React to the UI event 'NewItemSelected', i.e. a different config-item just became selected.
		/// </summary>
		void NewItemSelected(IConfigItem item);
		/// <summary>
		/// React to the UI event 'ItemRemoved'.
		/// </summary>
		void ItemRemoved(IConfigItem item);
		/// <summary>
		/// Return 'true' if the given config-item may be removed in the UI; otherwise return 'false'.
		/// </summary>
		bool IsItemRemovable(IConfigItem item);
	}
}
