/*
 * Abstract factory returning the main, device-tree, host-config, network-config and
 * call-recording-config views, each through its own method.
 */
namespace com.priroza.udpconfigc.UI.View {
	public interface IViewFactory {
		IMainView CreateMainView();
		IDeviceTreeView CreateDeviceTreeView();
		IHostConfigView CreateHostConfigView();
		INetworkConfigView CreateNetworkConfigView();
		ICallRecordingConfigView CreateCallRecordingConfigView();
	}
}
