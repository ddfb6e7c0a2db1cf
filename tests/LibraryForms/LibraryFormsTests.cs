/*
 * Drives the library's windows the way a user would. Field and Call reach private controls and
 * click handlers by reflection, and Click presses a private button. WhenShown schedules an action
 * on a timer that fires once a visible form of the given type is open. ShowDialog blocks its
 * caller, so the action must be scheduled before the modal call; it then runs inside that dialog's
 * own message loop and ends it with a button click.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.LibraryForms {
	public class LibraryFormsTests {
		internal static object Field(object target, string name) {
			// The lookup runs on the object's runtime type with instance and non-public flags, so
			// the name must be a private or internal instance field declared there.
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static void Call(object target, string handler) {
			// The handler gets the form itself as sender, with empty event args.
			target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { target, EventArgs.Empty });
		}

		// Acts on the modal window of type T once its ShowDialog loop runs (a timer ticks inside that loop).
		private static void WhenShown<T>(Action<T> act) where T : Form {
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms) {
					// A form can already be listed in OpenForms before it shows, so only a visible
					// one counts.
					if (f is T && f.Visible) {
						// The timer is stopped before the action so that later ticks cannot act a
						// second time.
						timer.Stop();
						act((T)f);
						return;
					}
				}
			};
			timer.Start();
		}

		private static void Click(Form form, string button) {
			((Button)Field(form, button)).PerformClick();
		}

		[Fact]
		public void AuthenticationShow_ConfirmedPassword_MatchesExpected() {
			WhenShown<AuthenticationForm>(f => {
				((TextBox)Field(f, "textBox2")).Text = "geheim";
				Click(f, "btn_OK");
			});
			// This overload returns true when the entered password equals the expected one, here
			// "geheim".
			Assert.True(AuthenticationForm.Show("Anmeldung", "admin", "admin", "geheim"));
		}

		[Fact]
		public void AuthenticationShow_Cancelled_GivesNoCredentials() {
			WhenShown<AuthenticationForm>(f => Click(f, "btn_Cancel"));
			// Cancelling returns an array of two nulls in place of the name and password.
			Assert.Equal(new string[] { null, null }, AuthenticationForm.Show("Anmeldung", "admin"));
		}

		[Fact]
		public void TextFormSearch_FindsTheTermThenItsNextOccurrence() {
			using (TextForm form = new TextForm()) {
				form.ContentText = "eins alpha zwei alpha";
				form.Show();
				TextBox box = (TextBox)Field(form, "textBox");
				WhenShown<InputBox>(b => {
					((TextBox)Field(b, "textBox1")).Text = "alpha";
					Click(b, "btn_OK");
				});
				Call(form, "suchenToolStripMenuItem_Click");
				// "alpha" first starts at 5 and is 5 characters long. The next match is found
				// after it, at 16, after "eins alpha zwei ".
				Assert.Equal(5, box.SelectionStart);
				Assert.Equal(5, box.SelectionLength);
				WhenShown<InputBox>(b => Click(b, "btn_OK")); // opens with the last term
				Call(form, "suchenToolStripMenuItem_Click");
				Assert.Equal(16, box.SelectionStart);
			}
		}

		[Fact]
		public void LivelogForm_CollectsLinesFromAnyThread_SchliessenOnlyHides() {
			using (LivelogForm form = new LivelogForm()) {
				TraceListener log = form.GetTraceListener();
				log.WriteLine("vorher");
				form.Show();
				Thread worker = new Thread(() => {
					log.Write("Zeile ");
					log.WriteLine("2");
				});
				worker.Start();
				for (int i = 0; i < 1000 && !worker.Join(10); i++) {
					Application.DoEvents();
				}
				// The line written before Show is kept, and the worker's Write and WriteLine join
				// into the single line "Zeile 2". Every line ends with \r\n.
				Assert.Equal("vorher\r\nZeile 2\r\n", ((TextBox)Field(form, "t_log")).Text);
				Click(form, "btn_Hide");
				Assert.False(form.Visible);
				// Closing through btn_Hide only hides the window; it is not disposed.
				Assert.False(form.IsDisposed);
			}
		}

		[Fact]
		public void EntertainerForm_ShowsProgressOverItsOwner_AgainAfterVanish() {
			using (Form main = new Form()) {
				main.Show();
				// Progress windows shown from now on are owned by main.
				EntertainerForm.SetParent(main);
				try {
					EntertainerForm.Display("Datei 1", "Import");
					EntertainerForm first = EntertainerForm.Me;
					Assert.True(first.Visible);
					Assert.Equal("Import", ((TextBox)Field(first, "t_headline")).Text);
					EntertainerForm.Vanish();
					// Vanish disposes the current window, so the next Display creates a new one
					// that is still owned by main.
					Assert.True(first.IsDisposed);
					EntertainerForm.Display("Datei 2", "Export");
					Assert.NotSame(first, EntertainerForm.Me);
					Assert.Same(main, EntertainerForm.Me.Owner);
				} finally {
					EntertainerForm.Vanish();
					// The owner is static, so it is cleared here to keep it from reaching other
					// tests.
					EntertainerForm.SetParent(null);
				}
			}
		}
	}
}
