namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// The common interface for all presenter classes.
	/// </summary>
	public interface IPresenter {
		/// <summary>
		/// Handler for 'LocalizationChanged'.
		/// </summary>
		void LocalizationChanged();
		/// <summary>
		/// Handler for 'ViewDisposed'.
		/// </summary>
		void ViewDisposed();
	}
}
