/*
 * Tests that SyncBridgeControl.Inbound hands its sender on to Outbound. When the control sits on a
 * shown form, Outbound runs on the window thread. When the control has no handle, Outbound runs on
 * the calling worker's thread. Bridge subscribes a handler that records the current thread id and
 * the sender into the two fields, and each test asserts on those fields afterwards.
 */
using System.Threading;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class SyncBridgeControlTests {
		private int _thread;
		private object _sender;

		private SyncBridgeControl Bridge() {
			SyncBridgeControl bridge = new SyncBridgeControl();
			bridge.Outbound += (s, msg, hint) => {
				_thread = Thread.CurrentThread.ManagedThreadId;
				_sender = s;
			};
			return bridge;
		}

		[Fact]
		public void Inbound_FromWorker_RaisesOutboundOnTheWindowThread() {
			using (Form form = new Form()) {
				SyncBridgeControl bridge = Bridge();
				bridge.Visible = false; // as on the live log form, only the form gets a handle
				form.Controls.Add(bridge);
				form.Show();
				object sender = new object();
				Thread worker = new Thread(() => bridge.Inbound(sender, "line", "\r\n"));
				worker.Start();
				// This loop pumps the window thread's messages until the worker returns, polling
				// every 10 ms for at most about 10 seconds. That lets a call marshalled onto this
				// thread run while the worker waits for it.
				for (int i = 0; i < 1000 && !worker.Join(10); i++) {
					Application.DoEvents();
				}
				Assert.Equal(Thread.CurrentThread.ManagedThreadId, _thread);
				Assert.Same(sender, _sender);
			}
		}

		[Fact]
		public void Inbound_WithoutHandle_RaisesOutboundDirectly() {
			SyncBridgeControl bridge = Bridge();
			object sender = new object();
			int workerId = 0;
			Thread worker = new Thread(() => {
				workerId = Thread.CurrentThread.ManagedThreadId;
				bridge.Inbound(sender, "line", "");
			});
			worker.Start();
			Assert.True(worker.Join(10000));
			Assert.Equal(workerId, _thread);
			Assert.Same(sender, _sender);
		}
	}
}
