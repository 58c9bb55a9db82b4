namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// An abstract factory to create presenter instances.
	/// </summary>
	public interface IPresenterFactory {
		/// <summary>
		/// Return an IMainPresenter instance.
		/// </summary>
		IMainPresenter CreateMainPresenter();
		/// <summary>
		/// Return an IDeviceTreePresenter instance.
		/// </summary>
		/// <param name="mainPresenter">The main presenter must be passed to create the instance (i.e. TreePresenter interacts to update the config view as the result of certain UI events.</param>
		IDeviceTreePresenter CreateDeviceTreePresenter(IMainPresenter mainPresenter);
		/// <summary>
		/// Return an IPresenter instance for the given config-item (i.e. depending on the type this may be IRoot-, IHost-, IFieldBus-, INetwork-, IConfigTool-, etc. presenter object).
		/// </summary>
		IPresenter CreateConfigPresenter(IConfigItem configItem);
	}
}
