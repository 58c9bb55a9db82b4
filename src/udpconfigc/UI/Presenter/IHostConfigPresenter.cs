namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The presenter of a host page.
	/// </summary>
	public interface IHostConfigPresenter : IPresenter {
	}
}
