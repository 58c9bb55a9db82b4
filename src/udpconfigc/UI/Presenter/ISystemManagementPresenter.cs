namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The presenter of a system management page.
	/// </summary>
	public interface ISystemManagementPresenter : IPresenter {
	}
}
