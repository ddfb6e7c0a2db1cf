/*
 * Exception type for startup refusals. The overloads taking errorCode set ErrorCode, which Program
 * reads to tell a lock conflict (24513) from a refused program right.
 */
using System;

namespace Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All
{
	public class SecurityException: Torderel.Privomex.Custom.CuteBase.HumanException
	{
		public SecurityException(string msg): base(msg)
		{
		}
		public SecurityException(string msg, int errorCode): base(msg)
		{
			this.ErrorCode = errorCode;
		}
		public SecurityException(string msg, Exception inner) : base(msg, inner)		{		}
		public SecurityException(string msg, Exception inner, int errorCode): base(msg, inner)
		{
			this.ErrorCode = errorCode;
		}
	}
}
