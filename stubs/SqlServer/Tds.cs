/*
 * SQL Server stand-in for tests and local runs: the TDS wire format (MS-TDS, version 7.4) that the
 * stand-in speaks - packet framing, the tokens it sends and the typed values it reads and writes.
 * Only the types and tokens that the program's SqlClient traffic uses are covered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>TDS data types (MS-TDS 2.2.5.4).</summary>
	static class TdsType
	{
		public const byte Null = 0x1F, Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F,
			Real = 0x3B, Float = 0x3E, DateTime4 = 0x3A, DateTime = 0x3D, Money4 = 0x7A, Money = 0x3C,
			Guid = 0x24, IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D,
			MoneyN = 0x6E, DateTimeN = 0x6F, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A,
			BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF,
			NVarChar = 0xE7, NChar = 0xEF, Text = 0x23, NText = 0x63, Image = 0x22;
	}

	/// <summary>Type information of a column, a parameter or a return value.</summary>
	class TdsColumn
	{
		public string Name = "";
		public byte Type;
		public int Length;          // for var types: max length in bytes, 0xFFFF for (max)
		public byte Precision, Scale;
		public bool Nullable = true, Identity, Updatable, Key, Expression;
		public string BaseSchema, BaseTable, BaseColumn;
		/// <summary>The client reads a NOT NULL int, bit or float column in its fixed-length form.</summary>
		public bool Fixed { get { return !Nullable && (Type == TdsType.IntN || Type == TdsType.BitN || Type == TdsType.FltN); } }
		public bool Plp { get { return Length == 0xFFFF && (Type == TdsType.NVarChar || Type == TdsType.BigVarChar || Type == TdsType.BigVarBinary); } }
	}

	/// <summary>Reads whole messages from the client and sends whole messages back, in packets.</summary>
	class TdsPipe
	{
		readonly Stream _s;
		public int PacketSize = 4096;
		public TdsPipe(Stream s) { _s = s; }

		void ReadExactly(byte[] buf, int off, int n)
		{
			while (n > 0)
			{
				int r = _s.Read(buf, off, n);
				if (r <= 0)
					throw new EndOfStreamException();
				off += r; n -= r;
			}
		}

		/// <summary>Returns null when the client closed the connection.</summary>
		public byte[] ReadMessage(out byte type, out bool reset)
		{
			type = 0; reset = false;
			MemoryStream ms = new MemoryStream();
			byte[] h = new byte[8];
			while (true)
			{
				try { ReadExactly(h, 0, 8); }
				catch (IOException) { return null; }
				type = h[0];
				if ((h[1] & 0x08) != 0)
					reset = true;
				int len = (h[2] << 8) | h[3];
				byte[] body = new byte[len - 8];
				ReadExactly(body, 0, body.Length);
				ms.Write(body, 0, body.Length);
				if ((h[1] & 0x01) != 0)
					return ms.ToArray();
			}
		}

		public void WriteMessage(byte type, byte[] data)
		{
			int max = PacketSize - 8, off = 0;
			byte id = 1;
			do
			{
				int n = Math.Min(max, data.Length - off);
				byte[] p = new byte[n + 8];
				p[0] = type;
				p[1] = (byte)(off + n >= data.Length ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
				// Bytes 4 and 5 of the header, the SPID, always stay 0 here, whereas SQL Server
				// puts the session's process id there.
				p[6] = id++;
				Buffer.BlockCopy(data, off, p, 8, n);
				_s.Write(p, 0, p.Length);
				off += n;
			} while (off < data.Length);
			_s.Flush();
		}
	}

	/// <summary>Little-endian reader over one message.</summary>
	class TdsReader
	{
		readonly byte[] _b;
		public int Pos;
		public TdsReader(byte[] b, int pos) { _b = b; Pos = pos; }
		public bool AtEnd { get { return Pos >= _b.Length; } }
		public byte Byte() { return _b[Pos++]; }
		public byte[] Bytes(int n) { byte[] r = new byte[n]; Buffer.BlockCopy(_b, Pos, r, 0, n); Pos += n; return r; }
		public ushort UShort() { ushort v = BitConverter.ToUInt16(_b, Pos); Pos += 2; return v; }
		public int Int() { int v = BitConverter.ToInt32(_b, Pos); Pos += 4; return v; }
		public uint UInt() { uint v = BitConverter.ToUInt32(_b, Pos); Pos += 4; return v; }
		public long Long() { long v = BitConverter.ToInt64(_b, Pos); Pos += 8; return v; }
		public string Chars(int n) { string s = Encoding.Unicode.GetString(_b, Pos, n * 2); Pos += n * 2; return s; }
		public string BVarChar() { return Chars(Byte()); }
		public string USVarChar() { return Chars(UShort()); }

		/// <summary>TYPE_INFO of a parameter or a bulk-load column.</summary>
		public TdsColumn TypeInfo()
		{
			TdsColumn c = new TdsColumn();
			c.Type = Byte();
			switch (c.Type)
			{
				case TdsType.Null: c.Length = 0; break;
				case TdsType.Int1: case TdsType.Bit: c.Length = 1; break;
				case TdsType.Int2: c.Length = 2; break;
				case TdsType.Int4: case TdsType.Real: case TdsType.DateTime4: case TdsType.Money4: c.Length = 4; break;
				case TdsType.Int8: case TdsType.Float: case TdsType.DateTime: case TdsType.Money: c.Length = 8; break;
				case TdsType.Guid: case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.MoneyN: case TdsType.DateTimeN:
					c.Length = Byte(); break;
				case TdsType.DecimalN: case TdsType.NumericN:
					c.Length = Byte(); c.Precision = Byte(); c.Scale = Byte(); break;
				case TdsType.DateN: break;
				case TdsType.TimeN: case TdsType.DateTime2N: c.Scale = Byte(); break;
				case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
					// The 5-byte collation is skipped. Single-byte character data is then always
					// decoded as code page 1252, while SQL Server uses the code page of the
					// column's collation.
					c.Length = UShort(); Pos += 5; break;
				case TdsType.BigVarBinary: case TdsType.BigBinary:
					c.Length = UShort(); break;
				case TdsType.Text: case TdsType.NText:
					c.Length = Int(); Pos += 5; break;
				case TdsType.Image:
					c.Length = Int(); break;
				default:
					// Types such as xml, sql_variant, datetimeoffset and user-defined types have
					// no case here, so a parameter of those types ends the read with an exception.
					throw new NotSupportedException("TDS type 0x" + c.Type.ToString("X2") + " is not supported by the stand-in");
			}
			return c;
		}

		byte[] PlpBytes()
		{
			ulong total = (ulong)Long();
			if (total == ulong.MaxValue)
				return null;
			MemoryStream ms = new MemoryStream();
			while (true)
			{
				int n = Int();
				if (n == 0)
					break;
				ms.Write(_b, Pos, n); Pos += n;
			}
			return ms.ToArray();
		}

		static decimal ToDecimal(byte[] m, int scale, bool positive)
		{
			byte[] p = new byte[12];
			Buffer.BlockCopy(m, 0, p, 0, Math.Min(12, m.Length));
			return new decimal(BitConverter.ToInt32(p, 0), BitConverter.ToInt32(p, 4), BitConverter.ToInt32(p, 8), !positive, (byte)scale);
		}

		static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

		/// <summary>A value of the given type as a .NET object (DBNull for NULL).</summary>
		public object Value(TdsColumn c)
		{
			int n;
			switch (c.Type)
			{
				case TdsType.Null: return DBNull.Value;
				case TdsType.Int1: return (int)Byte();
				case TdsType.Bit: return Byte() != 0;
				case TdsType.Int2: return (int)(short)UShort();
				case TdsType.Int4: return Int();
				case TdsType.Int8: return Long();
				case TdsType.Real: return (double)BitConverter.ToSingle(Bytes(4), 0);
				case TdsType.Float: return BitConverter.Int64BitsToDouble(Long());
				case TdsType.DateTime: return DateTimeValue(8);
				case TdsType.DateTime4: return DateTimeValue(4);
				case TdsType.Money: return MoneyValue(8);
				case TdsType.Money4: return MoneyValue(4);
			}
			if (c.Plp)
			{
				byte[] b = PlpBytes();
				if (b == null) return DBNull.Value;
				if (c.Type == TdsType.BigVarBinary) return b;
				return c.Type == TdsType.NVarChar ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
			}
			switch (c.Type)
			{
				case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
				case TdsType.BigVarBinary: case TdsType.BigBinary:
					n = UShort();
					if (n == 0xFFFF) return DBNull.Value;
					byte[] b = Bytes(n);
					if (c.Type == TdsType.BigVarBinary || c.Type == TdsType.BigBinary) return b;
					return (c.Type == TdsType.NVarChar || c.Type == TdsType.NChar) ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
				case TdsType.Text: case TdsType.NText: case TdsType.Image:
					n = Byte();                        // text pointer length, 0 for NULL
					if (n == 0) return DBNull.Value;
					Pos += n + 8;                      // text pointer and timestamp
					byte[] t = Bytes(Int());
					if (c.Type == TdsType.Image) return t;
					return c.Type == TdsType.NText ? Encoding.Unicode.GetString(t) : Encoding.GetEncoding(1252).GetString(t);
			}
			n = Byte();
			if (n == 0)
				return DBNull.Value;
			switch (c.Type)
			{
				case TdsType.IntN:
					return n == 1 ? (object)(int)Byte() : n == 2 ? (object)(int)(short)UShort() : n == 4 ? (object)Int() : (object)Long();
				case TdsType.BitN: return Byte() != 0;
				case TdsType.FltN: return n == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.Int64BitsToDouble(Long());
				case TdsType.MoneyN: return MoneyValue(n);
				case TdsType.DateTimeN: return DateTimeValue(n);
				case TdsType.Guid: return new Guid(Bytes(16));
				case TdsType.DecimalN: case TdsType.NumericN:
					bool pos = Byte() == 1;
					return ToDecimal(Bytes(n - 1), c.Scale, pos);
				case TdsType.DateN: return DateOf(Bytes(3));
				case TdsType.DateTime2N:
				case TdsType.TimeN:
					byte[] tb = Bytes(c.Type == TdsType.TimeN ? n : n - 3);
					long units = 0;
					for (int i = tb.Length - 1; i >= 0; i--) units = (units << 8) | tb[i];
					for (int i = c.Scale; i < 7; i++) units *= 10;
					if (c.Type == TdsType.TimeN) return new TimeSpan(units);
					return DateOf(Bytes(3)).AddTicks(units);
			}
			throw new NotSupportedException("TDS type 0x" + c.Type.ToString("X2"));
		}

		static DateTime DateOf(byte[] d) { return new DateTime(1, 1, 1).AddDays(d[0] | (d[1] << 8) | (d[2] << 16)); }

		object DateTimeValue(int n)
		{
			if (n == 4)
			{
				int days = UShort(), mins = UShort();
				return Base1900.AddDays(days).AddMinutes(mins);
			}
			int d = Int();
			uint t = UInt();
			return Base1900.AddDays(d).AddTicks((long)Math.Round(t * (10000000m / 300m)));
		}

		object MoneyValue(int n)
		{
			long v = n == 4 ? Int() : ((long)(uint)Int() << 32) | UInt();
			return v / 10000m;
		}
	}

	/// <summary>Builds the token stream of one server reply.</summary>
	class TdsWriter
	{
		public readonly MemoryStream Ms = new MemoryStream();
		readonly BinaryWriter _w;
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
		public TdsWriter() { _w = new BinaryWriter(Ms); }
		public byte[] ToArray() { _w.Flush(); return Ms.ToArray(); }

		public void Byte(byte b) { _w.Write(b); }
		public void UShort(int v) { _w.Write((ushort)v); }
		public void Int(int v) { _w.Write(v); }
		public void Long(long v) { _w.Write(v); }
		public void Bytes(byte[] b) { _w.Write(b); }
		public void BVarChar(string s) { s = s ?? ""; _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }
		public void USVarChar(string s) { s = s ?? ""; _w.Write((ushort)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

		/// <summary>A token with a USHORT length: the body is written by the callback.</summary>
		void Token(byte token, Action<TdsWriter> body)
		{
			TdsWriter t = new TdsWriter();
			body(t);
			byte[] b = t.ToArray();
			Byte(token); UShort(b.Length); Bytes(b);
		}

		public void EnvChange(byte type, string newValue, string oldValue)
		{
			Token(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });
		}

		public void EnvChangeBytes(byte type, byte[] newValue)
		{
			Token(0xE3, t => { t.Byte(type); t.Byte((byte)newValue.Length); t.Bytes(newValue); t.Byte(0); });
		}

		public void LoginAck(string progName)
		{
			Token(0xAD, t =>
			{
				t.Byte(1);                                   // SQL_TSQL
				t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });  // TDS 7.4
				t.BVarChar(progName);
				t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });     // version 15.0.2000
			});
		}

		/// <summary>ERROR (0xAA) or INFO (0xAB).</summary>
		public void Message(bool error, int number, byte cls, string text, string server)
		{
			Token(error ? (byte)0xAA : (byte)0xAB, t =>
			{
				// The state is always 1, the procedure name is empty and the line number is always
				// 1. SQL Server reports the actual ones, and text longer than 4000 characters is
				// cut here.
				t.Int(number); t.Byte(1); t.Byte(cls);
				t.USVarChar(text.Length > 4000 ? text.Substring(0, 4000) : text);
				t.BVarChar(server); t.BVarChar(""); t.Int(1);
			});
		}

		public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
		public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;

		public void Done(byte token, int status, int curCmd, long count)
		{
			Byte(token); UShort(status); UShort(curCmd); Long(count);
		}

		public void ReturnStatus(int v) { Byte(0x79); Int(v); }

		void WriteTypeInfo(TdsColumn c)
		{
			if (c.Fixed)
			{
				Byte(c.Type == TdsType.BitN ? TdsType.Bit : c.Type == TdsType.FltN ? TdsType.Float
					: c.Length == 1 ? TdsType.Int1 : c.Length == 2 ? TdsType.Int2 : c.Length == 4 ? TdsType.Int4 : TdsType.Int8);
				return;
			}
			Byte(c.Type);
			switch (c.Type)
			{
				case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: Byte((byte)c.Length); break;
				case TdsType.DecimalN: case TdsType.NumericN: Byte((byte)c.Length); Byte(c.Precision); Byte(c.Scale); break;
				case TdsType.DateTime2N: Byte(c.Scale); break;
				case TdsType.NVarChar: case TdsType.BigVarChar: UShort(c.Length); Bytes(Collation); break;
				case TdsType.BigVarBinary: UShort(c.Length); break;
			}
		}

		public void ColMetaData(IList<TdsColumn> cols)
		{
			Byte(0x81); UShort(cols.Count);
			foreach (TdsColumn c in cols)
			{
				Int(0);
				int flags = (c.Nullable ? 0x01 : 0) | (c.Updatable ? 0x08 : 0) | (c.Identity ? 0x10 : 0) | (c.Expression ? 0x20 : 0);
				UShort(flags);
				WriteTypeInfo(c);
				BVarChar(c.Name);
			}
		}

		/// <summary>TABNAME and COLINFO for browse mode (key info of each column).</summary>
		public void BrowseInfo(IList<TdsColumn> cols)
		{
			List<string> tables = new List<string>();
			foreach (TdsColumn c in cols)
				if (c.BaseTable != null && !tables.Contains(c.BaseSchema + "." + c.BaseTable))
					tables.Add(c.BaseSchema + "." + c.BaseTable);
			Token(0xA4, t =>
			{
				foreach (string tn in tables)
				{
					string[] parts = tn.Split(new[] { '.' }, 2);
					t.Byte(2); t.USVarChar(parts[0]); t.USVarChar(parts[1]);
				}
			});
			Token(0xA5, t =>
			{
				for (int i = 0; i < cols.Count; i++)
				{
					TdsColumn c = cols[i];
					int table = c.BaseTable == null ? 0 : tables.IndexOf(c.BaseSchema + "." + c.BaseTable) + 1;
					bool different = table > 0 && c.BaseColumn != null && c.BaseColumn != c.Name;
					t.Byte((byte)(i + 1)); t.Byte((byte)table);
					t.Byte((byte)((table == 0 ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (different ? 0x20 : 0)));
					if (different)
						t.BVarChar(c.BaseColumn);
				}
			});
		}

		public void Row(IList<TdsColumn> cols, object[] values)
		{
			Byte(0xD1);
			for (int i = 0; i < cols.Count; i++)
				Value(cols[i], values[i]);
		}

		public void ReturnValue(int ordinal, string name, TdsColumn c, object value)
		{
			Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(1); Int(0); UShort(0x01);
			WriteTypeInfo(c);
			Value(c, value);
		}

		/// <summary>A value in the format of the column's type.</summary>
		public void Value(TdsColumn c, object v)
		{
			bool isNull = v == null || v is DBNull;
			switch (c.Type)
			{
				case TdsType.IntN:
					if (isNull) { Byte(0); return; }
					if (!c.Fixed) Byte((byte)c.Length);
					long l = Convert.ToInt64(v);
					if (c.Length == 1) Byte((byte)l); else if (c.Length == 2) _w.Write((short)l); else if (c.Length == 4) Int((int)l); else Long(l);
					return;
				case TdsType.BitN:
					if (isNull) { Byte(0); return; }
					if (!c.Fixed) Byte(1);
					Byte((byte)(Convert.ToBoolean(v) ? 1 : 0));
					return;
				case TdsType.FltN:
					if (isNull) { Byte(0); return; }
					if (!c.Fixed) Byte(8);
					_w.Write(Convert.ToDouble(v));
					return;
				case TdsType.DecimalN: case TdsType.NumericN:
					if (isNull) { Byte(0); return; }
					decimal d = decimal.Round(Convert.ToDecimal(v), c.Scale) + new decimal(0, 0, 0, false, c.Scale);
					int[] bits = decimal.GetBits(d);
					Byte((byte)c.Length); Byte((byte)(d < 0 ? 0 : 1));
					byte[] mag = new byte[16];
					for (int i = 0; i < 3; i++) BitConverter.GetBytes(bits[i]).CopyTo(mag, 4 * i);
					_w.Write(mag, 0, c.Length - 1);
					return;
				case TdsType.DateTime2N:
					if (isNull) { Byte(0); return; }
					DateTime dt = (DateTime)v;
					long ticks = dt.Ticks % TimeSpan.TicksPerDay;
					int days = (int)(dt.Ticks / TimeSpan.TicksPerDay);
					Byte(8);
					for (int i = 0; i < 5; i++) Byte((byte)(ticks >> (8 * i)));
					Byte((byte)days); Byte((byte)(days >> 8)); Byte((byte)(days >> 16));
					return;
				case TdsType.NVarChar: case TdsType.BigVarBinary:
					byte[] b = isNull ? null : c.Type == TdsType.NVarChar ? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)) : (byte[])v;
					if (!c.Plp)
					{
						if (b == null) { UShort(0xFFFF); return; }
						UShort(b.Length); Bytes(b);
						return;
					}
					if (b == null) { Long(-1); return; }
					Long(b.Length);
					for (int off = 0; off < b.Length; off += 4096)
					{
						int n = Math.Min(4096, b.Length - off);
						Int(n); _w.Write(b, off, n);
					}
					Int(0);
					return;
			}
			// Only the nullable int, bit, float, decimal, datetime2, nvarchar and varbinary forms
			// can be sent back. Any other column type ends the reply with this exception, while
			// SQL Server can return every type.
			throw new NotSupportedException("TDS type 0x" + c.Type.ToString("X2"));
		}
	}
}
