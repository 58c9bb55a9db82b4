/*
 * Gates a configuration page behind a device password held in the item's aging password. Init and
 * every PasswordChanged event read the current value, lock or unlock the view, and by default load
 * the model once the page is unlocked. Unlocking opens a dialog whose check sends the password to
 * the device and blocks until a reply or a timeout.
 */
using System;
using System.Threading;

using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public abstract class PasswordProtectedConfigPresenter : UdpConfPresenter
	{
		     private IConfigView   view;
		     private AgingPassword agingPassword;
		     private string        validatingPassword;
		     private bool          passwordIsOk;
		     private String        password;
		/// <summary>
		/// Auto-reset event that hands the validation callback's result to the waiting
		/// ValidatePassword.
		/// </summary>
		private EventWaitHandle    validatePasswordEvent = new EventWaitHandle( false, EventResetMode.AutoReset );

		public PasswordProtectedConfigPresenter( IPresenterFactory presenterfactory, IConfigView view, IUdpConfItem configItem ) :
			base( presenterfactory, view, configItem )
		{
			this.view     = view;
			agingPassword = configItem.Password;
			agingPassword.PasswordChanged += new AgingPassword.PasswordChangedEventHandler( agingPassword_PasswordChanged );
		}

		public override void Init()
		{
			OnPasswordChanged( UpdatePassword() );
		}

		protected virtual void OnPasswordChanged( Boolean haveValidPassword )
		{
			if ( haveValidPassword == true ) LoadModel();
		}

		protected String Password
		{
			get { return password; }
			// Writes to the item's aging password rather than the local field, which
			// UpdatePassword refreshes.
			set { agingPassword.Password = value; }
		}
		protected Boolean PasswordIsOk
		{
			get { return passwordIsOk; }
		}
		public void LockClicked()
		{
			agingPassword.Invalidate();
		}
		public void UnlockClicked()
		{
			agingPassword.Password = view.ShowPasswordDialog( null, ValidatePassword );
		}
		private Boolean UpdatePassword()
		{
			String newPassword = agingPassword.Password;
			// A null value means the password has expired or been invalidated. The last good
			// password is kept, the page locks, and the next change asks for the password again.
			if ( newPassword != null ) password = newPassword;
			else passwordIsOk = false;
			this.view.Locked = ( newPassword == null );
			return ( this.view.Locked == false );
		}

		private void agingPassword_PasswordChanged( Object sender )
		{
			OnPasswordChanged( UpdatePassword() );
		}

		private bool ValidatePassword( String password, String expectedPassword )
		{
			bool result = false;

			view.ProgressMessage = L.sOf( "Checking password..." );
			view.Processing = true;

			this.passwordIsOk      = false;
			this.validatingPassword = password;
			this.validatePasswordEvent.Reset();

			udpConfService.BeginPasswordValidation( Serial, password, PasswordValidationCompleted, false );
			// Blocks the calling thread for up to 20 seconds; a timeout returns false whatever
			// arrives later.
			if ( this.validatePasswordEvent.WaitOne( 20000, true ) == true )
			{
				result = this.passwordIsOk;
			}
			else
			{
				result = false;
			}
			
			view.Processing = false;

			return result;
		  }

		private void PasswordValidationCompleted( IPasswordValidationModel result, Boolean isFinalResult, Exception exception )
		{
			// A password counts as accepted only with a non-null result and no exception.
			passwordIsOk = (( result != null )&&( exception == null ));
			this.validatePasswordEvent.Set();
		}
	}
}
