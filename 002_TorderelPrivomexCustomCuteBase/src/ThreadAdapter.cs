/*
 * Runs work on a separate thread and reports progress through the Notify event. Launch uses the
 * delegate given to the constructor, the parameterized one first, or else the overridable Execute.
 * Notify handlers run on the worker thread, so Windows Forms handlers must marshal to the UI
 * thread themselves.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Threading;

namespace Torderel.Privomex.Custom.CuteBase {
	/// <summary>
	/// Basis-Thread, der Benachrichtigungen über die aktuelle Aktivität auslöst. 
	/// Damit kann z.B. ein Fortschrittsbalken aktualisiert werden.
	/// </summary>
	public class ThreadAdapter {
		public delegate void notifyChange(object sender, string msg, object hint);
		public event notifyChange Notify;

		public ThreadAdapter() {
		}

		public ThreadAdapter(notifyChange callback) {
			this.Notify += callback;
		}

		public ThreadAdapter(notifyChange callback, ThreadStart workMethod) {
			this.Notify += callback;
			_workMethod = workMethod;
		}

		public ThreadAdapter(notifyChange callback, ParameterizedThreadStart workMethod) {
			this.Notify += callback;
			_paramWorkMethod = workMethod;
		}


		Thread _thread;

		ThreadStart _workMethod;
		ParameterizedThreadStart _paramWorkMethod;

		public void Launch() {
			// With no delegate given, Execute is stored as the work method, so later launches
			// reuse it.
			if (this._workMethod == null && _paramWorkMethod == null) {
				_workMethod = new ThreadStart(this.Execute);
				_thread = new Thread(_workMethod);
			} else if (_paramWorkMethod != null) {
				// Start() without an argument passes null to the parameterized method.
				_thread = new Thread(this._paramWorkMethod);
			}else{
				_thread = new Thread(this._workMethod);
			}
			_thread.Start();
		}

		protected void raiseNotify(string msg, object hint) {
			raiseNotify(this, msg, hint);
		}

		protected void raiseNotify(object sender, string msg, object hint) {
			if (this.Notify == null) return;
			Notify(sender, msg, hint);
		}

		public virtual void Execute() {

		}

		public void Abort() {
			// Only valid after Launch; before it _thread is null.
			this._thread.Abort();
			return;
		}
	}
}
