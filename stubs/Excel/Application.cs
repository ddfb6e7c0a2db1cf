/*
 * Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel), which needs Excel over
 * COM on Windows. This is a plain in-memory spreadsheet with the members that ExcelClass (003) and
 * OleXlDom (001) call: application, workbooks, worksheets, ranges and cells. Workbooks are opened
 * and saved as SpreadsheetML 2003 XML files (SpreadsheetMl.cs), whatever the file name or format
 * asked for. Formulas are kept as text and not calculated: reading a formula cell gives its text.
 * Macros cannot run here, so Application.Run only checks that a workbook is open.
 * Application is split into _Application and Application because a class cannot have a member
 * named like itself, and Excel's Application object has an Application property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	public class _Application
	{
		internal int BookCounter;

		internal _Application() { Workbooks = new Workbooks((Application)this); }

		public Application Application { get { return (Application)this; } }
		public bool Visible { get; set; }
		public bool UserControl { get; set; }
		/// <summary>The Excel release this stand-in behaves like (Excel 2016 and later).</summary>
		public string Version { get { return "16.0"; } }
		public XlWindowState WindowState { get; set; } = XlWindowState.xlNormal;
		public Workbooks Workbooks { get; }
		public Workbook ActiveWorkbook { get; internal set; }
		public Window ActiveWindow { get { return ActiveWorkbook == null ? null : new Window(ActiveWorkbook); } }

		/// <summary>Closes every workbook without saving.</summary>
		public void Quit()
		{
			foreach (Workbook wb in Workbooks.Books.ToList())
				wb.Close(false);
		}

		/// <summary>Runs a macro by name. Workbooks here carry no VBA, so nothing is executed; as in
		/// Excel, a macro can only be run while a workbook is open.</summary>
		public object Run(object Macro)
		{
			if (!(Macro is string) || ActiveWorkbook == null)
				throw new COMException("Cannot run the macro '" + Macro + "'. The macro may not be available in this workbook.");
			return null;
		}
	}

	public class Application : _Application
	{
		public Application() { }
	}

	/// <summary>The window of the active workbook; split and freeze settings belong to its active sheet.</summary>
	public class Window
	{
		private readonly _Workbook _wb;
		internal Window(_Workbook wb) { _wb = wb; }
		private Worksheet Sheet { get { return (Worksheet)_wb.ActiveSheet; } }

		public int SplitColumn { get { return Sheet.SplitColumn; } set { Sheet.SplitColumn = value; } }
		public int SplitRow { get { return Sheet.SplitRow; } set { Sheet.SplitRow = value; } }
		public bool FreezePanes { get { return Sheet.Frozen; } set { Sheet.Frozen = value; } }
	}

	public class Workbooks
	{
		internal readonly List<Workbook> Books = new List<Workbook>();
		private readonly Application _app;

		internal Workbooks(Application app) { _app = app; }

		/// <summary>A new workbook with one empty sheet; it becomes the active workbook.</summary>
		public Workbook Add(object Template)
		{
			if (Template != null && Template != Missing.Value)
				return Open(Convert.ToString(Template), false, true);
			var wb = new Workbook(_app, "Book" + (++_app.BookCounter));
			wb.Worksheets.AddNew(0);
			return Register(wb);
		}

		/// <summary>Opens a SpreadsheetML file and makes it the active workbook. A workbook that is
		/// already open under the same path is only activated.</summary>
		public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
			object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
			object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
		{
			return Open(Filename, ReadOnly, false);
		}

		public Workbook _Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
			object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
			object Notify, object Converter, object AddToMru)
		{
			return Open(Filename, ReadOnly, false);
		}

		private Workbook Open(string fileName, object readOnly, bool asTemplate)
		{
			string full = Path.GetFullPath(fileName);
			Workbook wb = asTemplate ? null : Books.FirstOrDefault(b => string.Equals(b.FullPath, full, StringComparison.OrdinalIgnoreCase));
			if (wb == null)
			{
				if (!File.Exists(full))
					throw new COMException("'" + fileName + "' could not be found.");
				wb = new Workbook(_app, asTemplate ? Path.GetFileNameWithoutExtension(full) + (++_app.BookCounter) : Path.GetFileName(full));
				SpreadsheetMl.Load(wb, full);
				if (!asTemplate)
					wb.FullPath = full;
				wb.ReadOnly = readOnly is bool ro && ro;
				Register(wb);
			}
			wb.Activate();
			return wb;
		}

		private Workbook Register(Workbook wb)
		{
			Books.Add(wb);
			wb.Activate();
			return wb;
		}
	}

	public class _Workbook
	{
		internal readonly Application App;
		internal string FullPath;
		internal bool ReadOnly;
		internal bool Closed;
		internal Worksheet Active;

		internal _Workbook(Application app, string name)
		{
			App = app;
			Name = name;
			Worksheets = new Sheets((Workbook)this);
		}

		public string Name { get; private set; }
		public Sheets Worksheets { get; }
		public object ActiveSheet { get { return Active; } }

		public void Activate()
		{
			CheckOpen();
			App.ActiveWorkbook = (Workbook)this;
		}

		/// <summary>Writes the workbook to its file; a workbook never saved goes to its name in the
		/// current directory, as Excel saves it to its default folder.</summary>
		public void Save()
		{
			CheckOpen();
			if (ReadOnly)
				throw new COMException("'" + Name + "' is read-only. To save a copy, use SaveAs.");
			Write(FullPath ?? Path.GetFullPath(Name + ".xml"));
		}

		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
			object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
			object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
		{
			CheckOpen();
			if (!(Filename is string name) || name.Length == 0)
				throw new COMException("SaveAs method of Workbook class failed");
			Write(Path.GetFullPath(name));
			ReadOnly = false;
		}

		public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
		{
			CheckOpen();
			if (SaveChanges is bool save && save)
			{
				if (Filename is string name && name.Length > 0)
					Write(Path.GetFullPath(name));
				else
					Save();
			}
			Closed = true;
			App.Workbooks.Books.Remove((Workbook)this);
			if (App.ActiveWorkbook == this)
				App.ActiveWorkbook = App.Workbooks.Books.LastOrDefault();
		}

		private void Write(string full)
		{
			SpreadsheetMl.Save((Workbook)this, full);
			FullPath = full;
			Name = Path.GetFileName(full);
		}

		internal void CheckOpen()
		{
			if (Closed)
				throw new InvalidComObjectException("The workbook has been closed.");
		}
	}

	public class Workbook : _Workbook
	{
		internal Workbook(Application app, string name) : base(app, name) { }
	}

	/// <summary>The worksheets of one workbook, in tab order.</summary>
	public class Sheets : IEnumerable
	{
		internal readonly List<Worksheet> List = new List<Worksheet>();
		private readonly Workbook _wb;
		private int _counter;

		internal Sheets(Workbook wb) { _wb = wb; }

		public int Count { get { return List.Count; } }
		public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

		/// <summary>Adds a sheet before Before, after After, or else before the active sheet, and
		/// activates it.</summary>
		public object Add(object Before, object After, object Count, object Type)
		{
			_wb.CheckOpen();
			int pos;
			if (Before is Worksheet b)
				pos = IndexOf(b);
			else if (After is Worksheet a)
				pos = IndexOf(a) + 1;
			else
				pos = _wb.Active == null ? List.Count : List.IndexOf(_wb.Active);
			Worksheet ws = AddNew(pos);
			ws.Activate();
			return ws;
		}

		internal Worksheet AddNew(int pos, string name = null)
		{
			var ws = new Worksheet(_wb, name ?? "Sheet" + (++_counter));
			List.Insert(pos, ws);
			if (_wb.Active == null)
				_wb.Active = ws;
			return ws;
		}

		internal int IndexOf(Worksheet ws)
		{
			int i = List.IndexOf(ws);
			if (i < 0)
				throw new COMException("The sheet does not belong to this workbook.");
			return i;
		}
	}
}
