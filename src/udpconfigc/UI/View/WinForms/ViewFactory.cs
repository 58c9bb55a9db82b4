/*
 * Builds the main form and the configuration views that live inside it. CreateMainView must come
 * first: MainView returns null until the form exists, and Run and the other create methods use the
 * form or its main view. Each config view is put inside the main view's config panel before it is
 * returned.
 */
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    public class ViewFactory : IViewFactory {

        private MainForm mainForm;

        public ViewFactory() {
        }

        public MainView MainView {
            get {
                return this.mainForm != null ? this.mainForm.MainView : null;
            }
        }

        public void Run() {
            Application.Run(this.mainForm);
        }

        public IMainView CreateMainView() {
            this.mainForm = new MainForm();
            return this.MainView;
        }

        public IDeviceTreeView CreateDeviceTreeView() {
            return this.MainView.DeviceTree;
        }

        /// <summary>
        /// Each view starts hidden, then is added to the shared config panel and docked to fill it,
        /// so a new view does not appear over the one already showing.
        /// </summary>
        private void ActivateConfigView(Control view) {
            view.Visible = false;
            this.MainView.ConfigControlPanel.Controls.Add(view);
            view.Dock = DockStyle.Fill;
        }

        public IHostConfigView CreateHostConfigView() {
            var view = new HostConfigView();
            this.ActivateConfigView(view);
            return view;
        }

        public INetworkConfigView CreateNetworkConfigView() {
            var view = new NetworkConfigView();
            this.ActivateConfigView(view);
            return view;
        }

        public ICallRecordingConfigView CreateCallRecordingConfigView() {
            var view = new CallRecordingConfigView();
            this.ActivateConfigView(view);
            return view;
        }

    }

}
