namespace com.priroza.udpconfigc.UI.Presenter {
	/// <summary>
	/// Presenter for config items whose settings can be locked and unlocked by password.
	/// </summary>
	public interface IPasswordProtectedConfigPresenter : IPresenter {
		/// <summary>
		/// React to click on button 'lock'.
		/// </summary>
		void LockClicked();
		/// <summary>
		/// React to click on button 'unlock'.
		/// </summary>
		void UnlockClicked();
	}
}
