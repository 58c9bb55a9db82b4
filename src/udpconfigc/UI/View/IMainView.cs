/*
 * Main view contract tied to an IMainPresenter, exposing a readable and writable config title.
 */
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	public interface IMainView : IView<IMainPresenter> {
		string ConfigTitle { get; set; }
	}
}
