/*
 * Narrows the generic config view to the host configuration presenter, adding no behavior of its
 * own.
 */
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    public class HostConfigViewPresenter : ConfigView<IHostConfigPresenter> {
        public HostConfigViewPresenter() : base() {
        }
    }
}
