using System;
using System.Windows.Forms;

namespace Torderel.Privomex.Custom.CuteBase {
	/// <summary>
	/// Carries a call from any thread onto the thread of the window that holds this control:
	/// Inbound raises Outbound there, with the original sender. Before any window has a handle the
	/// event is raised directly.
	/// </summary>
	public class SyncBridgeControl : UserControl {
		public delegate void GuiSyncEvent(object sender, string msg, object hint);
		public event GuiSyncEvent Outbound;

		public void Inbound(object sender, string msg, object hint) {
			Control target = this;
			while (target != null && !target.IsHandleCreated) {
				target = target.Parent;
			}
			if (target != null && target.InvokeRequired) {
				target.Invoke(new GuiSyncEvent(RaiseOutbound), sender, msg, hint);
			} else {
				RaiseOutbound(sender, msg, hint);
			}
		}

		private void RaiseOutbound(object sender, string msg, object hint) {
			GuiSyncEvent handler = Outbound;
			if (handler != null) handler(sender, msg, hint);
		}
	}
}
