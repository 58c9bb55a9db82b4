/*
 * Presents a password-protected system management page whose title uses the device serial.
 */
using System;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
	public class SystemManagementPresenter :
		PasswordProtectedConfigPresenter,
		ISystemManagementPresenter
	{
		private ISystemManagementView view;
		public SystemManagementPresenter( IPresenterFactory presenterfactory, ISystemManagementView view, SystemManagementItem configItem ) :
			base( presenterfactory, view, configItem )
		{
			this.view = view;
		}

		public override void ViewDisposed()
		{
			this.view = null;
			base.ViewDisposed();
		}

		/// <summary>
		/// No loaded model is compared here, so the page never reports unsaved edits.
		/// </summary>
		public override Boolean ChangesPending
		{
			get { return false; }
		}

		public override String Title
		{
			get { return String.Format( L.sOf( "{0} System Management" ), Serial ); }
		}
	}
}
