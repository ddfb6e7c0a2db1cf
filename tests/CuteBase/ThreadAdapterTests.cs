/*
 * Tests the two thread classes. PollingThread reads a state through the given function on its own
 * thread and reports changes and a closing Finished message to the callback, passing itself as
 * sender. ThreadAdapter.Launch runs the work delegate passed to its constructor. Each test waits
 * at most ten seconds on an event that the callback sets.
 */
using System.Collections.Generic;
using System.Threading;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class ThreadAdapterTests {
		[Fact]
		public void PollingThread_NotifiesEachChangeThenFinishedFromItsThread() {
			// The poller reads the values in this order. The repeated 1 and 2 bring no message,
			// only the switches to 2 and to 3 are reported, and Finished carries the last state,
			// 3.
			Queue<object> states = new Queue<object>(new object[] { 1, 1, 2, 2, 3 });
			List<string> seen = new List<string>();
			object sender = null;
			int thread = 0;
			ManualResetEvent done = new ManualResetEvent(false);
			PollingThread poller = new PollingThread((s, msg, hint) => {
				sender = s;
				thread = Thread.CurrentThread.ManagedThreadId;
				seen.Add(msg + ":" + hint);
				if (msg == "Finished") done.Set();
			}, () => states.Dequeue(), 3, 1);
			poller.Launch();
			Assert.True(done.WaitOne(10000));
			Assert.Equal(new List<string> { "Change:2", "Change:3", "Finished:3" }, seen);
			Assert.Same(poller, sender);
			Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
		}

		[Fact]
		public void Launch_RunsTheGivenWorkMethodInsteadOfExecute() {
			ManualResetEvent done = new ManualResetEvent(false);
			new ThreadAdapter(null, () => done.Set()).Launch();
			Assert.True(done.WaitOne(10000));
		}
	}
}
