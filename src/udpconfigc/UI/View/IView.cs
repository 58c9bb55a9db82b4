using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View {
	/// <summary>
	/// UI status information of the config tool.
	/// </summary>
	public enum NetworkConfigAccessibility {
		/// <summary>
		/// Unknown is the first member, so it is the default value of an uninitialized field.
		/// </summary>
		Unknown,					// Status unknown / indeterminate
		ServicePortAvailable,		// Host detection not available or not desired; service port of config tool server is available
		HostNotDetected,			// Host detection available and host not detected; service port of config tool server is not used for detection (e.g. if host with default IP is detected)
		HostNotDetectedButReachable,// Host detection not available and host with default IP is reachable; service port of config tool server is not used for detection
		/// <summary>
		/// Differs from HostNotDetected only in that the service port accepted a connection.
		/// </summary>
		HostNotDetectedButServicePortAvailable,// Host detection available and host not detected; but service port is opened and accepts connections
		HostNotReachable,			// Host detection not available and host with default IP is not reachable
		/// <summary>
		/// Members are listed by meaning, not by severity; compare by name rather than by numeric
		/// order.
		/// </summary>
		ServicePortNotReachable,	// Host detection not available (or not desired) and service port of config tool server is not reachable
	}
	/// <summary>
	/// The common interface for all View classes to use in the application (parameterized to declare the associated presenter instance).
	/// </summary>
	public interface IView<T> : IViewBase where T : IPresenter {
		/// <summary>
		/// Get and set the presenter associated to this view.
		/// </summary>
		T Presenter { get; set; }
	}
}
