/*
 * SQL Server stand-in for tests and local runs: one client connection. Answers pre-login and
 * login, then runs SQL batches, RPC calls (sp_executesql and stored procedures by name) and bulk
 * loads on its own PostgreSQL connection and sends the results back as TDS tokens with the column
 * metadata SQL Server would give (browse-mode key info when NO_BROWSETABLE is on).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	/// <summary>An error the stand-in reports itself, with a SQL Server error number.</summary>
	class StandInError : Exception
	{
		public readonly int Number;
		public StandInError(int number, string message) : base(message) { Number = number; }
	}

	class Param
	{
		public string Name;
		public bool Output;
		public TdsColumn Type;
		public object Value;
	}

	class Session
	{
		const byte Reply = 0x04;
		readonly TcpClient _client;
		readonly TdsPipe _pipe;
		NpgsqlConnection _pg;
		string _database = "master";
		bool _fmtOnly, _browse, _noCount;
		string _bulkTable;
		List<string> _bulkColumns;

		public Session(TcpClient client)
		{
			_client = client;
			_pipe = new TdsPipe(client.GetStream());
		}

		public void Run()
		{
			try
			{
				while (true)
				{
					byte type; bool reset;
					byte[] msg = _pipe.ReadMessage(out type, out reset);
					if (msg == null)
						break;
					// A reset clears only the FMTONLY, NO_BROWSETABLE and NOCOUNT flags. The
					// PostgreSQL connection, its date style and any open transaction carry over,
					// whereas SQL Server resets the whole session state.
					if (reset)
						_fmtOnly = _browse = _noCount = false;
					TdsWriter w = new TdsWriter();
					switch (type)
					{
						case 0x12: _pipe.WriteMessage(Reply, PreLoginReply()); continue;
						case 0x10: Login(msg, w); break;
						case 0x01: Batch(msg, w); break;
						case 0x03: Rpc(msg, w); break;
						case 0x07: BulkLoad(msg, w); break;
						// An attention gets only its acknowledging DONE and cancels nothing.
						// Statements run to their end before the next message is read, whereas SQL
						// Server stops the running request.
						case 0x06: w.Done(TdsWriter.TokDone, TdsWriter.DoneAttn, 0, 0); break;
						default:
							w.Message(true, 50000, 16, "TDS message type " + type + " is not supported by the stand-in", "");
							w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
							break;
					}
					_pipe.WriteMessage(Reply, w.ToArray());
				}
			}
			catch (Exception e)
			{
				if (!(e is EndOfStreamException || e is IOException))
					Console.Error.WriteLine("session ended: " + e);
			}
			finally
			{
				if (_pg != null) _pg.Dispose();
				_client.Close();
			}
		}

		static byte[] PreLoginReply()
		{
			// options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
			byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			MemoryStream ms = new MemoryStream();
			int off = data.Length * 5 + 1;
			for (int i = 0; i < data.Length; i++)
			{
				ms.WriteByte((byte)i); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off);
				ms.WriteByte(0); ms.WriteByte((byte)data[i].Length);
				off += data[i].Length;
			}
			ms.WriteByte(0xFF);
			foreach (byte[] d in data) ms.Write(d, 0, d.Length);
			return ms.ToArray();
		}

		void Login(byte[] msg, TdsWriter w)
		{
			// Only the packet size and the database name are read from the login. User name and
			// password are ignored, so any login succeeds, unlike SQL Server, which authenticates
			// them.
			TdsReader r = new TdsReader(msg, 8);
			int packetSize = r.Int();
			Func<int, string> field = pos => { TdsReader f = new TdsReader(msg, pos); int o = f.UShort(), n = f.UShort(); return new TdsReader(msg, o).Chars(n); };
			string db = field(68);
			if (!string.IsNullOrEmpty(db))
				_database = db;
			try
			{
				string pgDb = Program.PgDatabase(_database);
				Program.EnsureDatabase(pgDb);
				_pg = new NpgsqlConnection(Program.ConnectionString(pgDb));
				_pg.Open();
			}
			catch (Exception e)
			{
				w.Message(true, 4060, 11, "Cannot open database \"" + _database + "\" requested by the login. " + e.Message, "");
				w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
				return;
			}
			w.EnvChange(1, _database, "master");
			w.EnvChangeBytes(7, TdsWriter.Collation);
			w.LoginAck("Microsoft SQL Server");
			w.EnvChange(4, packetSize.ToString(), "4096");
			w.Done(TdsWriter.TokDone, 0, 0, 0);
			_pipe.PacketSize = packetSize;
		}

		static int SkipAllHeaders(byte[] msg)
		{
			return BitConverter.ToInt32(msg, 0);
		}

		void Batch(byte[] msg, TdsWriter w)
		{
			int start = SkipAllHeaders(msg);
			string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
			RunStatements(sql, null, w, TdsWriter.TokDone, true);
		}

		/// <summary>Runs the statements of a batch; false when one failed (the rest is skipped).</summary>
		bool RunStatements(string sql, List<Param> ps, TdsWriter w, byte doneToken, bool finalDone)
		{
			List<List<Tok>> stmts = TSql.Split(sql);
			for (int i = 0; i < stmts.Count; i++)
			{
				bool more = !finalDone || i < stmts.Count - 1;
				long mark = w.Ms.Position;
				try
				{
					Statement(TSql.Sig(stmts[i]), ps, w, doneToken, more);
				}
				catch (Exception e)
				{
					w.Ms.SetLength(mark); w.Ms.Position = mark;
					Error(w, e);
					// A failed statement ends the batch here. SQL Server goes on with the next
					// statement after many statement-level errors, such as a unique key violation.
					w.Done(doneToken, TdsWriter.DoneError | (finalDone ? 0 : TdsWriter.DoneMore), 0, 0);
					return false;
				}
			}
			if (stmts.Count == 0)
				w.Done(doneToken, finalDone ? 0 : TdsWriter.DoneMore, 0, 0);
			return true;
		}

		static void Error(TdsWriter w, Exception e)
		{
			int number = 50000;
			string text = e.Message;
			PostgresException pe = e as PostgresException;
			if (pe != null)
			{
				text = pe.MessageText + (pe.Detail != null ? " (" + pe.Detail + ")" : "") + " [SQLSTATE " + pe.SqlState + "]";
				switch (pe.SqlState)
				{
					case "42P01": number = 208; break;     // invalid object name
					case "42703": number = 207; break;     // invalid column name
					case "42601": number = 102; break;     // syntax error
					case "23505": number = 2627; break;    // unique key violation
					case "23502": number = 515; break;     // NULL into NOT NULL column
					case "42883": number = 4121; break;    // unknown function
				}
			}
			else if (e is StandInError)
				number = ((StandInError)e).Number;
			// Every error goes out with severity 16 and, unless it is mapped above, number 50000.
			// SQL Server gives each error its own number and severity.
			w.Message(true, number, 16, text, "");
		}

		/// <summary>One statement: session options and special forms here, everything else to PostgreSQL.</summary>
		void Statement(List<Tok> s, List<Param> ps, TdsWriter w, byte doneToken, bool more)
		{
			int moreFlag = more ? TdsWriter.DoneMore : 0;
			if (s[0].Is("set") && s.Count >= 2)
			{
				string opt = s[1].Text.ToUpperInvariant(), val = s.Count > 2 ? s[2].Text.ToUpperInvariant() : "";
				if (opt == "FMTONLY") _fmtOnly = val == "ON";
				else if (opt == "NO_BROWSETABLE") _browse = val == "ON";
				else if (opt == "NOCOUNT") _noCount = val == "ON";
				else if (opt == "DATEFORMAT" && (val == "DMY" || val == "MDY" || val == "YMD"))
					new NpgsqlCommand("set datestyle = 'ISO, " + val + "'", _pg).ExecuteNonQuery();
				else if (!TSqlOnlyOption(opt))
				{
					Query(TSql.ToPostgres(s), ps, TSql.SelectListSpelling(s), w, doneToken, more);
					return;
				}
				w.Done(doneToken, moreFlag, 0, 0);
				return;
			}
			if (s[0].Is("exec") || s[0].Is("execute"))
			{
				Exec(s, ps, w, doneToken, more);
				return;
			}
			if (s.Count > 2 && s[0].Is("insert") && s[1].Is("bulk"))
			{
				int open = s.FindIndex(t => t.IsPunct("("));
				_bulkTable = TSql.ToPostgres(s.GetRange(2, open - 2));
				_bulkColumns = new List<string>();
				int depth = 0;
				for (int i = open; i < s.Count; i++)
				{
					if (s[i].IsPunct("(") && ++depth == 1 || (depth == 1 && s[i].IsPunct(",")))
						_bulkColumns.Add(TSql.PgIdent(s[i + 1].Name, false));
					else if (s[i].IsPunct(")") && --depth == 0)
						break;
				}
				w.Done(doneToken, moreFlag, 0, 0);
				return;
			}
			if (s.Count == 3 && (s[0].Is("create") || s[0].Is("drop")) && s[1].Is("database"))
			{
				string pgDb = Program.PgDatabase(s[2].Name);
				// CREATE on an existing database and DROP on a missing one both succeed quietly
				// here, while SQL Server raises an error for each.
				if (s[0].Is("create")) Program.EnsureDatabase(pgDb); else Program.DropDatabase(pgDb);
				w.Done(doneToken, moreFlag, 0, 0);
				return;
			}
			Query(TSql.ToPostgres(s), ps, TSql.SelectListSpelling(s), w, doneToken, more);
		}

		/// <summary>T-SQL session options that PostgreSQL has no use for (SET TRANSACTION and others go through).</summary>
		static bool TSqlOnlyOption(string opt)
		{
			return TSql.SetOptions.Contains(opt) && opt != "TRANSACTION";
		}

		static NpgsqlParameter ToNpgsql(Param p)
		{
			NpgsqlParameter np = new NpgsqlParameter(p.Name.TrimStart('@'), p.Value);
			switch (p.Type.Type)
			{
				case TdsType.IntN: np.NpgsqlDbType = p.Type.Length == 8 ? NpgsqlDbType.Bigint : NpgsqlDbType.Integer; break;
				case TdsType.Int1: case TdsType.Int2: case TdsType.Int4: np.NpgsqlDbType = NpgsqlDbType.Integer; break;
				case TdsType.Int8: np.NpgsqlDbType = NpgsqlDbType.Bigint; break;
				case TdsType.Bit: case TdsType.BitN: np.NpgsqlDbType = NpgsqlDbType.Boolean; break;
				case TdsType.DecimalN: case TdsType.NumericN: case TdsType.Money: case TdsType.Money4: case TdsType.MoneyN:
					np.NpgsqlDbType = NpgsqlDbType.Numeric; break;
				case TdsType.FltN: case TdsType.Float: case TdsType.Real: np.NpgsqlDbType = NpgsqlDbType.Double; break;
				case TdsType.DateTime: case TdsType.DateTime4: case TdsType.DateTimeN: case TdsType.DateTime2N:
					np.NpgsqlDbType = NpgsqlDbType.Timestamp; break;
				case TdsType.DateN: np.NpgsqlDbType = NpgsqlDbType.Date; break;
				case TdsType.TimeN: np.NpgsqlDbType = NpgsqlDbType.Interval; break;
				case TdsType.Guid: np.NpgsqlDbType = NpgsqlDbType.Uuid; break;
				case TdsType.BigVarBinary: case TdsType.BigBinary: case TdsType.Image: np.NpgsqlDbType = NpgsqlDbType.Bytea; break;
				default: np.NpgsqlDbType = NpgsqlDbType.Unknown; break;   // strings: PostgreSQL infers the type, as SQL Server converts implicitly
			}
			return np;
		}

		NpgsqlCommand Command(string sql, List<Param> ps)
		{
			NpgsqlCommand cmd = new NpgsqlCommand(sql, _pg);
			if (ps != null)
				foreach (Param p in ps)
					if (sql.IndexOf(p.Name, StringComparison.OrdinalIgnoreCase) >= 0)
						cmd.Parameters.Add(ToNpgsql(p));
			return cmd;
		}

		static int CurCmd(string sql)
		{
			string first = sql.TrimStart().Split(' ', '\t', '\r', '\n', '(')[0].ToLowerInvariant();
			switch (first)
			{
				case "select": return 0xC1;
				case "insert": return 0xC3;
				case "delete": return 0xC4;
				case "update": return 0xC5;
				default: return 0;
			}
		}

		/// <summary>Runs one statement on PostgreSQL and sends its result set and DONE.</summary>
		void Query(string sql, List<Param> ps, Dictionary<string, string> spelling, TdsWriter w, byte doneToken, bool more)
		{
			int moreFlag = more ? TdsWriter.DoneMore : 0;
			using (NpgsqlCommand cmd = Command(sql, ps))
			{
				List<TdsColumn> cols = null;
				List<object[]> rows = new List<object[]>();
				int affected;
				CommandBehavior behavior = CommandBehavior.KeyInfo | (_fmtOnly ? CommandBehavior.SchemaOnly : 0);
				using (NpgsqlDataReader rd = cmd.ExecuteReader(behavior))
				{
					if (rd.FieldCount > 0)
					{
						cols = Columns(rd, spelling);
						while (rd.Read())
						{
							object[] v = new object[rd.FieldCount];
							for (int i = 0; i < v.Length; i++)
								v[i] = FieldValue(rd, i);
							rows.Add(v);
						}
					}
					rd.Close();
					affected = rd.RecordsAffected;
				}
				int curCmd = CurCmd(sql);
				if (cols == null)
				{
					bool counted = affected >= 0 && curCmd > 0xC1 && !_noCount;
					w.Done(doneToken, moreFlag | (counted ? TdsWriter.DoneCount : 0), curCmd, counted ? affected : 0);
					return;
				}
				FixDecimals(cols, rows);
				w.ColMetaData(cols);
				if (_browse)
					w.BrowseInfo(cols);
				foreach (object[] row in rows)
					w.Row(cols, row);
				w.Done(doneToken, moreFlag | (_noCount || _fmtOnly ? 0 : TdsWriter.DoneCount), 0xC1, rows.Count);
			}
		}

		static object FieldValue(NpgsqlDataReader rd, int i)
		{
			if (rd.IsDBNull(i))
				return DBNull.Value;
			try { return rd.GetValue(i); }
			catch (Exception) { return rd.GetFieldValue<string>(i); }
		}

		/// <summary>SQL Server column metadata from the PostgreSQL result description.</summary>
		static List<TdsColumn> Columns(NpgsqlDataReader rd, Dictionary<string, string> spelling)
		{
			List<TdsColumn> cols = new List<TdsColumn>();
			foreach (NpgsqlDbColumn sc in rd.GetColumnSchema())
			{
				TdsColumn c = new TdsColumn();
				string name = sc.ColumnName ?? "";
				string orig;
				c.Name = spelling != null && name == name.ToLowerInvariant() && spelling.TryGetValue(name, out orig) ? orig : name;
				c.Nullable = sc.AllowDBNull ?? true;
				c.Identity = sc.IsAutoIncrement == true || sc.IsIdentity == true;
				c.Key = sc.IsKey == true;
				if (!string.IsNullOrEmpty(sc.BaseTableName) && !string.IsNullOrEmpty(sc.BaseColumnName))
				{
					c.BaseSchema = sc.BaseSchemaName; c.BaseTable = sc.BaseTableName; c.BaseColumn = sc.BaseColumnName;
					c.Updatable = !c.Identity;
				}
				else
					c.Expression = true;
				// The type comes from the .NET type PostgreSQL reports, so every timestamp is sent
				// as datetime2(7) and every text as nvarchar. SQL Server reports the declared
				// type, such as datetime or varchar.
				Type t = sc.DataType ?? typeof(string);
				if (t == typeof(int)) { c.Type = TdsType.IntN; c.Length = 4; }
				else if (t == typeof(long)) { c.Type = TdsType.IntN; c.Length = 8; }
				else if (t == typeof(short)) { c.Type = TdsType.IntN; c.Length = 2; }
				else if (t == typeof(bool)) { c.Type = TdsType.BitN; c.Length = 1; }
				else if (t == typeof(double) || t == typeof(float)) { c.Type = TdsType.FltN; c.Length = 8; }
				else if (t == typeof(decimal))
				{
					c.Type = TdsType.DecimalN;
					c.Precision = (byte)(sc.NumericPrecision ?? 0);
					c.Scale = (byte)(sc.NumericScale ?? 0);
				}
				else if (t == typeof(DateTime)) { c.Type = TdsType.DateTime2N; c.Scale = 7; }
				else if (t == typeof(byte[])) { c.Type = TdsType.BigVarBinary; c.Length = sc.ColumnSize > 0 && sc.ColumnSize <= 8000 ? sc.ColumnSize.Value : 0xFFFF; }
				else { c.Type = TdsType.NVarChar; c.Length = sc.ColumnSize > 0 && sc.ColumnSize <= 4000 ? sc.ColumnSize.Value * 2 : 0xFFFF; }
				cols.Add(c);
			}
			return cols;
		}

		/// <summary>numeric without a declared precision (sum(), arithmetic): precision 38, scale of the values.</summary>
		static void FixDecimals(List<TdsColumn> cols, List<object[]> rows)
		{
			for (int i = 0; i < cols.Count; i++)
			{
				TdsColumn c = cols[i];
				if (c.Type != TdsType.DecimalN)
					continue;
				if (c.Precision == 0)
				{
					c.Precision = 38;
					foreach (object[] r in rows)
						if (r[i] is decimal)
							c.Scale = Math.Max(c.Scale, (byte)((decimal.GetBits((decimal)r[i])[3] >> 16) & 0xFF));
				}
				c.Length = c.Precision <= 9 ? 5 : c.Precision <= 19 ? 9 : c.Precision <= 28 ? 13 : 17;
			}
		}

		void Rpc(byte[] msg, TdsWriter w)
		{
			TdsReader r = new TdsReader(msg, SkipAllHeaders(msg));
			while (!r.AtEnd)
			{
				int nameLen = r.UShort();
				// Only procedure id 10 is taken as sp_executesql. Any other well-known id becomes
				// '?' and fails as an unknown procedure, though SQL Server serves those ids.
				string proc = nameLen == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Chars(nameLen);
				r.UShort();
				List<Param> ps = new List<Param>();
				while (!r.AtEnd && msg[r.Pos] != 0xFF && msg[r.Pos] != 0x80)
				{
					Param p = new Param();
					p.Name = r.BVarChar();
					p.Output = (r.Byte() & 0x01) != 0;
					p.Type = r.TypeInfo();
					p.Value = r.Value(p.Type);
					ps.Add(p);
				}
				if (!r.AtEnd) r.Pos++;
				bool last = r.AtEnd;
				long mark = w.Ms.Position;
				try
				{
					if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
					{
						if (!RunStatements((string)ps[0].Value, ps.Skip(2).ToList(), w, TdsWriter.TokDoneInProc, false))
						{
							w.Done(TdsWriter.TokDoneProc, TdsWriter.DoneError, 0, 0);
							return;
						}
						w.ReturnStatus(0);
					}
					else
						CallByRpc(proc, ps, w);
					w.Done(TdsWriter.TokDoneProc, last ? 0 : TdsWriter.DoneMore, 0, 0);
				}
				catch (Exception e)
				{
					w.Ms.SetLength(mark); w.Ms.Position = mark;
					Error(w, e);
					w.Done(TdsWriter.TokDoneProc, TdsWriter.DoneError, 0, 0);
					return;
				}
			}
		}

		/// <summary>
		/// A stored procedure is a PostgreSQL function or procedure of that name. A function gets the
		/// input parameters in order (SELECT * FROM f(...)); a procedure gets all parameters in order
		/// (CALL p(...)). The columns of the first result row give the OUTPUT parameters' values, by
		/// name, or the single column for a single OUTPUT parameter.
		/// </summary>
		object[] CallProcedure(string name, List<string> args, List<bool> outputs, List<Param> ps, out string[] names)
		{
			string[] parts = name.Split('.').Select(p => p.Trim('[', ']', '"')).ToArray();
			string proc = parts[parts.Length - 1].ToLowerInvariant();
			string schema = parts.Length > 1 ? parts[parts.Length - 2].ToLowerInvariant() : "";
			if (schema == "dbo") schema = "";
			NpgsqlCommand q = new NpgsqlCommand("select p.prokind::text from pg_proc p join pg_namespace n on n.oid = p.pronamespace "
				+ "where p.proname = @p and (n.nspname = @s or (@s = '' and n.nspname in ('torderel', 'public'))) order by n.nspname = 'torderel' desc limit 1", _pg);
			q.Parameters.AddWithValue("p", proc);
			q.Parameters.AddWithValue("s", schema);
			string kind = q.ExecuteScalar() as string;
			if (kind == null)
				throw new StandInError(2812, "Could not find stored procedure '" + name + "'.");
			string qname = (schema == "" ? "" : TSql.PgIdent(schema, true) + ".") + TSql.PgIdent(proc, true);
			List<string> pass = kind == "p" ? args : args.Where((a, i) => !outputs[i]).ToList();
			string sql = (kind == "p" ? "call " : "select * from ") + qname + "(" + string.Join(", ", pass) + ")";
			using (NpgsqlCommand cmd = Command(sql, ps))
			using (NpgsqlDataReader rd = cmd.ExecuteReader())
			{
				names = Enumerable.Range(0, rd.FieldCount).Select(rd.GetName).ToArray();
				if (rd.FieldCount == 0 || !rd.Read())
					return null;
				return Enumerable.Range(0, rd.FieldCount).Select(i => FieldValue(rd, i)).ToArray();
			}
		}

		void CallByRpc(string proc, List<Param> ps, TdsWriter w)
		{
			string[] names;
			object[] row = CallProcedure(proc, ps.Select(p => p.Name).ToList(), ps.Select(p => p.Output).ToList(), ps, out names);
			// The return status is always 0, whatever the procedure does, while SQL Server sends
			// the procedure's RETURN value.
			w.ReturnStatus(0);
			List<Param> outs = ps.Where(p => p.Output).ToList();
			for (int i = 0; i < ps.Count; i++)
			{
				Param p = ps[i];
				if (!p.Output)
					continue;
				object v = DBNull.Value;
				int col = names == null ? -1 : Array.FindIndex(names, n => string.Equals(n, p.Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
				if (col < 0 && outs.Count == 1 && names != null && names.Length == 1)
					col = 0;
				if (row != null && col >= 0)
					v = row[col];
				w.ReturnValue(i, p.Name, ReturnType(p.Type), v);
			}
		}

		/// <summary>The type an OUTPUT parameter is sent back in (the client's type, in the forms the stand-in writes).</summary>
		static TdsColumn ReturnType(TdsColumn t)
		{
			TdsColumn c = new TdsColumn { Type = t.Type, Length = t.Length, Precision = t.Precision, Scale = t.Scale };
			switch (t.Type)
			{
				case TdsType.Int1: case TdsType.Int2: case TdsType.Int4: case TdsType.Int8: c.Type = TdsType.IntN; break;
				case TdsType.Bit: c.Type = TdsType.BitN; break;
				case TdsType.Float: case TdsType.Real: c.Type = TdsType.FltN; c.Length = 8; break;
				case TdsType.FltN: c.Length = 8; break;
				case TdsType.NumericN: c.Type = TdsType.DecimalN; break;
				case TdsType.DateTime: case TdsType.DateTimeN: case TdsType.DateTime2N: case TdsType.DateN: c.Type = TdsType.DateTime2N; c.Scale = 7; break;
				case TdsType.IntN: case TdsType.BitN: case TdsType.DecimalN: case TdsType.BigVarBinary: break;
				default: c.Type = TdsType.NVarChar; c.Length = t.Length == 0xFFFF || t.Length > 4000 ? 0xFFFF : Math.Max(2, t.Length * 2); break;
			}
			return c;
		}

		/// <summary>EXEC in a batch: stored procedures (see CallProcedure) and sp_tablecollations_100.</summary>
		void Exec(List<Tok> s, List<Param> ps, TdsWriter w, byte doneToken, bool more)
		{
			int i = 1;
			while (i < s.Count && (s[i].Kind == TokKind.Word || s[i].Kind == TokKind.Quoted || s[i].IsPunct(".")))
				i++;
			StringBuilder name = new StringBuilder();
			for (int j = 1; j < i; j++)
				name.Append(s[j].IsPunct(".") ? "." : s[j].Name);
			List<List<Tok>> args = new List<List<Tok>>();
			int depth = 0;
			for (; i < s.Count; i++)
			{
				if (args.Count == 0 || (depth == 0 && s[i].IsPunct(",")))
				{
					args.Add(new List<Tok>());
					if (s[i].IsPunct(",")) continue;
				}
				if (s[i].IsPunct("(")) depth++;
				if (s[i].IsPunct(")")) depth--;
				args[args.Count - 1].Add(s[i]);
			}
			string proc = name.ToString();
			if (proc.EndsWith("sp_tablecollations_100", StringComparison.OrdinalIgnoreCase) || proc.EndsWith("sp_tablecollations_90", StringComparison.OrdinalIgnoreCase))
			{
				string lit = args[0][0].Text;
				lit = lit.Substring(lit.IndexOf('\'') + 1).TrimEnd('\'').Replace("''", "'");
				string table = string.Join(".", TSql.Tokenize(lit).Where(t => t.Kind == TokKind.Word || t.Kind == TokKind.Quoted).Select(t => TSql.PgIdent(t.Name, false)));
				List<Param> p = new List<Param> { new Param { Name = "@table", Type = new TdsColumn { Type = TdsType.NVarChar }, Value = table } };
				// Every column in the string type category gets the same fixed collation here,
				// whatever its own collation is. SQL Server reports each column's actual one.
				Query("select a.attnum::int as colid, a.attname::text as name, "
					+ "case when t.typcategory = 'S' then '\\x0904d00034'::bytea end as tds_collation_100, "
					+ "case when t.typcategory = 'S' then 'SQL_Latin1_General_CP1_CI_AS' end as collation_name "
					+ "from pg_attribute a join pg_type t on t.oid = a.atttypid "
					+ "where a.attrelid = @table::text::regclass and a.attnum > 0 and not a.attisdropped order by a.attnum", p, null, w, doneToken, more);
				return;
			}
			List<bool> outputs = args.Select(a => a.Count > 1 && (a[a.Count - 1].Is("output") || a[a.Count - 1].Is("out"))).ToList();
			List<string> sqlArgs = args.Select((a, k) => TSql.ToPostgres(outputs[k] ? a.GetRange(0, a.Count - 1) : a)).ToList();
			string[] names;
			CallProcedure(proc, sqlArgs, outputs, ps, out names);
			// Result rows and OUTPUT values of an EXEC inside a batch are dropped and only a DONE
			// is sent, whereas SQL Server returns the procedure's result sets.
			w.Done(doneToken, more ? TdsWriter.DoneMore : 0, 0, 0);
		}

		/// <summary>The rows of a bulk load (after "insert bulk"), inserted into the target table.</summary>
		void BulkLoad(byte[] msg, TdsWriter w)
		{
			TdsReader r = new TdsReader(msg, 0);
			List<TdsColumn> cols = new List<TdsColumn>();
			int count = 0;
			NpgsqlTransaction tx = null;
			bool committed = false;
			try
			{
				if (_bulkTable == null)
					throw new StandInError(4022, "Bulk load data was expected but not sent.");
				tx = _pg.BeginTransaction();
				string sql = null;
				while (!r.AtEnd)
				{
					byte token = r.Byte();
					if (token == 0x81)
					{
						int n = r.UShort();
						for (int i = 0; i < n; i++)
						{
							r.UInt(); r.UShort();
							TdsColumn c = r.TypeInfo();
							if (c.Type == TdsType.Text || c.Type == TdsType.NText || c.Type == TdsType.Image)
								for (int parts = r.Byte(); parts > 0; parts--) r.USVarChar();
							c.Name = r.BVarChar();
							cols.Add(c);
						}
						List<string> names = _bulkColumns.Count == cols.Count ? _bulkColumns : cols.Select(c => TSql.PgIdent(c.Name, false)).ToList();
						sql = "insert into " + _bulkTable + " (" + string.Join(", ", names) + ") values ("
							+ string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")";
					}
					else if (token == 0xD1)
					{
						List<Param> ps = cols.Select((c, i) => new Param { Name = "@p" + i, Type = c, Value = r.Value(c) }).ToList();
						using (NpgsqlCommand cmd = Command(sql, ps))
							count += cmd.ExecuteNonQuery();
					}
					else
						break;   // DONE
				}
				tx.Commit();
				committed = true;
				w.Done(TdsWriter.TokDone, TdsWriter.DoneCount, 0, count);
			}
			catch (Exception e)
			{
				if (tx != null && !committed) tx.Rollback();
				Error(w, e);
				w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
			}
			finally
			{
				_bulkTable = null;
			}
		}
	}
}
