using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for the device-tree view class.
	/// </summary>
	public interface IDeviceTreeView : IView<IDeviceTreePresenter> {
		/// <summary>
		/// Rebuilds the whole tree from the given root item; a single changed item goes through
		/// UpdateTreeItem.
		/// </summary>
		void UpdateTree(IConfigItem root);
		void UpdateTreeItem(IConfigItem item);
		/// <summary>
		/// Getting or setting the item currently selected in the tree.
		/// </summary>
		IConfigItem SelectedTreeItem { get; set; }
	}
}
