/*
 * A generic base view that holds a presenter reference the caller can set, typed to an IPresenter.
 */
namespace com.priroza.udpconfigc.UI.View.WinForms {
    public abstract class View<T> : ViewBase, IView<T> where T : Presenter.IPresenter {

        protected View() : base() {

        }

        public T Presenter { get; set; }

    }

}
