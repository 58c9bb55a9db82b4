using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for the system management config view class.
	/// </summary>
	public interface ISystemManagementView : IView<ISystemManagementPresenter>, IConfigView {
	}
}
