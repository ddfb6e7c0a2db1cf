/*
 * Drives the program's windows from the tests (under Xvfb): private handlers and fields through
 * reflection, and every window that a handler opens modally (grid windows, message boxes) is met by
 * a timer in the dialog's own message loop, which hands it to the test and closes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.Skin;

namespace Tests.Windows
{
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static object Call(object o, string method, params object[] args)
		{
			Type t = o.GetType();
			while (t.GetMethod(method, Any | BindingFlags.DeclaredOnly) == null)
				t = t.BaseType;
			return t.GetMethod(method, Any | BindingFlags.DeclaredOnly).Invoke(o, args);
		}

		public static void Click(object o, string handler) { Call(o, handler, null, EventArgs.Empty); }

		public static T Get<T>(object o, string field)
		{
			Type t = o.GetType();
			while (t.GetField(field, Any | BindingFlags.DeclaredOnly) == null)
				t = t.BaseType;
			return (T)t.GetField(field, Any | BindingFlags.DeclaredOnly).GetValue(o);
		}

		/// <summary>The table behind a grid window.</summary>
		public static DataTable Table(DataGridForm f) { return (DataTable)Get<DataGridControl>(f, "dataGridControl").DataSource; }

		/// <summary>
		/// Runs act; each window that opens meanwhile is given to seen, then closed. Returns the
		/// captions of those windows in order.
		/// </summary>
		public static List<string> Meeting(Action act, Action<Form> seen = null)
		{
			var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			var captions = new List<string>();
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					if (known.Contains(f) || !f.Visible)
						continue;
					known.Add(f);
					captions.Add(f.Text);
					if (seen != null)
						seen(f);
					f.Close();
				}
			};
			timer.Start();
			try { act(); }
			finally { timer.Stop(); timer.Dispose(); }
			return captions;
		}

		/// <summary>A left click on a grid's cell, as the mouse gives it.</summary>
		public static void ClickCell(DataGridView grid, int column, int row)
		{
			var r = grid.GetCellDisplayRectangle(column, row, false);
			var e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
			Call(grid, "OnMouseDown", e);
			Call(grid, "OnMouseUp", e);
			Application.DoEvents();
		}

		/// <summary>The texts of the message boxes that act shows (Mono's message box is a form).</summary>
		public static List<string> Texts(Action act)
		{
			var texts = new List<string>();
			Meeting(act, box => texts.Add(Get<string>(box, "msgbox_text")));
			return texts;
		}

		/// <summary>The main window as Program.Start makes it, registered as Program.TheMainForm.</summary>
		public static MainForm NewMainForm()
		{
			var form = new MainForm(Common.MainEnv, Common.CmdProcessor);
			Type program = typeof(MainForm).Assembly.GetType("Torderel.Privomex.Custom.SapConv.Program");
			FieldInfo inst = program.GetField("_instance", Any);
			if (inst.GetValue(null) == null)
				inst.SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(program));
			program.GetField("_mainForm", Any).SetValue(inst.GetValue(null), form);
			return form;
		}
	}
}
