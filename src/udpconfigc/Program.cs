namespace com.priroza.udpconfigc
{
	using System;
	using System.IO.IsolatedStorage;
	using System.Windows.Forms;
	using com.priroza.udpconfigc.UI.Presenter;
	using com.priroza.udpconfigc.UI.View.WinForms;

	/// <summary>
	/// The main program class.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Attempt to obtain an isolated storage for this program; will be null if the call fails.
			IsolatedStorageFile isolatedStore = null;
			// Any exception leaves isolatedStore null, and startup continues without it.
			try
			{
				isolatedStore = IsolatedStorageFile.GetUserStoreForDomain();
			}
			catch
			{
			}

			// Hook the exception handler to collect and save a crash dump on unhandled exceptions.
			CrashDump.AddHandler(isolatedStore, null);

			// Initialize WinForms stuff.
			Application.EnableVisualStyles();
			// WinForms requires this before the first window is created; otherwise it throws
			// InvalidOperationException.
			Application.SetCompatibleTextRenderingDefault(false);

			// Initialize localization.
			L.ReInit();

			// Create the view factory.
			ViewFactory viewFactory = new ViewFactory();

			// Intialize the presenter factory with the view.
			IPresenterFactory presenterFactory = new PresenterFactory(viewFactory);

			// Create the main presenter, which will create its
			// corresponding view.
			presenterFactory.CreateMainPresenter();

			// Give control to the view.
			viewFactory.Run();
		}
	}
}
