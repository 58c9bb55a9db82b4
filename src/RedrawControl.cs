/*
 * Suspends painting and layout per control, with nested calls counted in static dictionaries
 * locked on each call. Only the first Suspend for a control sends WM_SETREDRAW off or calls
 * SuspendLayout. Only the Resume that brings the count back to zero turns drawing back on or
 * resumes layout. Every Suspend needs one later Resume for the same control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace com.priroza {
	class RedrawControl {
		/// <summary>
		/// Window message that turns a window's redrawing off with wParam 0 and on with wParam 1.
		/// </summary>
		private const int WM_SETREDRAW = 11;

		static Dictionary<Control, int> controlRedrawState = new Dictionary<Control, int>();
		static Dictionary<Control, int> controlLayoutState = new Dictionary<Control, int>();

		public static void SuspendRedraw(Control control) {
			lock (controlRedrawState) {
				if (controlRedrawState.ContainsKey(control)) {
					controlRedrawState[control]++;
				} else {
					controlRedrawState[control] = 1;
					// The entry is recorded before the try, so a control that is already disposed
					// still gets its count and the later Resume finds it.
					try {
						Message m = Message.Create(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
						NativeWindow nativeWindow = NativeWindow.FromHandle(control.Handle);
						nativeWindow.DefWndProc(ref m);
					} catch (ObjectDisposedException) {
					}
				}
			}
		}

		public static void ResumeRedraw(Control control) {
			lock (controlRedrawState) {
				// Requires an earlier Suspend for this control; without one, the indexer throws
				// KeyNotFoundException.
				controlRedrawState[control]--;
				if (controlRedrawState[control] == 0) {
					controlRedrawState.Remove(control);
					try { 
						IntPtr wParam = new IntPtr(1); Message m = Message.Create(control.Handle, WM_SETREDRAW, wParam, IntPtr.Zero);
						NativeWindow nativeWindow = NativeWindow.FromHandle(control.Handle);
						nativeWindow.DefWndProc(ref m);
						// Repaints at once whatever was skipped while drawing was off.
						control.Refresh();
					} catch (ObjectDisposedException) {
					}
				}
			}
		}

		public static void SuspendLayout(Control control) {
			lock (controlLayoutState) {
				if (controlLayoutState.ContainsKey(control)) {
					controlLayoutState[control]++;
				} else {
					controlLayoutState[control] = 1;
					try {
						control.SuspendLayout();
					} catch (ObjectDisposedException) {
					}
				}
			}
		}

		public static void ResumeLayout(Control control) {
			lock (controlLayoutState) {
				controlLayoutState[control]--;
				if (controlLayoutState[control] == 0) {
					controlLayoutState.Remove(control);
					try {
						control.ResumeLayout();
					} catch (ObjectDisposedException) {
					}
				}
			}
		}
	}
}
