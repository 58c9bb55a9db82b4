namespace com.priroza.udpconfigc.UI.View.WinForms {
    /// <summary>
    /// The host page; it shows no settings of its own, only the title set by its presenter.
    /// </summary>
    public class HostConfigView : HostConfigViewPresenter, IHostConfigView {
        public HostConfigView() : base() {
            this.Name = "HostConfigView";
        }
    }
}
