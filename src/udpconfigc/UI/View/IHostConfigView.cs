using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// The common interface for the host config view class.
	/// </summary>
	public interface IHostConfigView : IView<IHostConfigPresenter>, IConfigView {
	}
}
