using System;

namespace Torderel.Privomex.Custom.CuteBase {
	/// <summary>
	/// Outcome of a job: OK, or a failure with its message.
	/// </summary>
	public class Result {
		public static readonly Result OK = new Result();

		public bool ok;
		public string msg;

		private Result() {
			ok = true;
			msg = "";
		}

		public Result(string msg) {
			this.ok = false;
			this.msg = msg;
		}

		public Result(string msg, Exception ex) : this(msg) {
		}
	}

	/// <summary>
	/// Texts of the audit rows written at the start and the end of a run.
	/// </summary>
	public static class Info {
		public const string AUFGABEN_GSTART = "Programmstart";
		public const string AUFGABEN_GENDE = "Programmende";
	}
}
