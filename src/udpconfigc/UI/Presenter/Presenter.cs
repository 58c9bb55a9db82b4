/*
 * Base for all presenters: it holds the factory that builds child presenters and requires a
 * ViewDisposed handler.
 */
namespace com.priroza.udpconfigc.UI.Presenter
{
	public abstract class Presenter : IPresenter
	{
		public abstract void ViewDisposed();

		protected Presenter(IPresenterFactory factory)
		{
			Factory = factory;
		}

		protected IPresenterFactory Factory
		{
			get;
			private set;
		}

		public virtual void LocalizationChanged()
		{ 
		}
	}
}
