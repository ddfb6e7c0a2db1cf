/*
 * SQL Server stand-in for tests and local runs: splits a T-SQL batch into statements and rewrites
 * the T-SQL that the program writes into PostgreSQL (TOP n, [brackets], CONVERT, count(*) as int,
 * T-SQL type names in DDL, INFORMATION_SCHEMA limited to user tables). String "+" and LEN() are not
 * rewritten here: the stand-in gives every database an operator and a function for them (Program.cs).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
	enum TokKind { Space, Comment, Str, Word, Quoted, Num, Param, Punct }

	class Tok
	{
		public TokKind Kind;
		public string Text;
		public Tok(TokKind k, string t) { Kind = k; Text = t; }
		public bool Is(string word) { return Kind == TokKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
		public bool IsPunct(string p) { return Kind == TokKind.Punct && Text == p; }
		public bool Significant { get { return Kind != TokKind.Space && Kind != TokKind.Comment; } }
		/// <summary>The name an identifier token stands for, without quotes.</summary>
		public string Name
		{
			get
			{
				if (Kind != TokKind.Quoted) return Text;
				string inner = Text.Substring(1, Text.Length - 2);
				return Text[0] == '[' ? inner.Replace("]]", "]") : inner.Replace("\"\"", "\"");
			}
		}
		public override string ToString() { return Text; }
	}

	static class TSql
	{
		public static List<Tok> Tokenize(string sql)
		{
			List<Tok> r = new List<Tok>();
			int i = 0, n = sql.Length;
			while (i < n)
			{
				char c = sql[i];
				int s = i;
				if (char.IsWhiteSpace(c))
				{
					while (i < n && char.IsWhiteSpace(sql[i])) i++;
					r.Add(new Tok(TokKind.Space, sql.Substring(s, i - s)));
				}
				else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
				{
					while (i < n && sql[i] != '\n') i++;
					r.Add(new Tok(TokKind.Comment, sql.Substring(s, i - s)));
				}
				else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
				{
					int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = e < 0 ? n : e + 2;
					r.Add(new Tok(TokKind.Comment, sql.Substring(s, i - s)));
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
				{
					i = c == '\'' ? i + 1 : i + 2;
					while (i < n)
					{
						if (sql[i] == '\'')
						{
							if (i + 1 < n && sql[i + 1] == '\'') { i += 2; continue; }
							i++; break;
						}
						i++;
					}
					r.Add(new Tok(TokKind.Str, sql.Substring(s, i - s)));
				}
				else if (c == '$' && DollarTag(sql, i) != null)
				{
					// $tag$ … $tag$ dollar quoting is PostgreSQL syntax, not T-SQL; this tokenizer
					// reads the whole quoted span as one string token, which SQL Server's parser
					// would not do.
					string tag = DollarTag(sql, i);
					int e = sql.IndexOf(tag, i + tag.Length, StringComparison.Ordinal);
					i = e < 0 ? n : e + tag.Length;
					r.Add(new Tok(TokKind.Str, sql.Substring(s, i - s)));
				}
				else if (c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : '"';
					i++;
					while (i < n)
					{
						if (sql[i] == close)
						{
							if (i + 1 < n && sql[i + 1] == close) { i += 2; continue; }
							i++; break;
						}
						i++;
					}
					r.Add(new Tok(TokKind.Quoted, sql.Substring(s, i - s)));
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
				{
					while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
					r.Add(new Tok(TokKind.Num, sql.Substring(s, i - s)));
				}
				else if (c == '@')
				{
					i++;
					while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
					r.Add(new Tok(TokKind.Param, sql.Substring(s, i - s)));
				}
				else if (char.IsLetter(c) || c == '_' || c == '#')
				{
					while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
					r.Add(new Tok(TokKind.Word, sql.Substring(s, i - s)));
				}
				else
				{
					string two = i + 1 < n ? sql.Substring(i, 2) : "";
					int len = (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "::" || two == "||") ? 2 : 1;
					i += len;
					r.Add(new Tok(TokKind.Punct, sql.Substring(s, len)));
				}
			}
			return r;
		}

		static string DollarTag(string sql, int i)
		{
			int j = i + 1;
			while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_')) j++;
			if (j < sql.Length && sql[j] == '$' && (j == i + 1 || !char.IsDigit(sql[i + 1])))
				return sql.Substring(i, j - i + 1);
			return null;
		}

		/// <summary>T-SQL session options: "SET option value" is a statement of its own.</summary>
		public static readonly HashSet<string> SetOptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"FMTONLY", "NO_BROWSETABLE", "DATEFORMAT", "NOCOUNT", "ANSI_NULLS", "ANSI_PADDING", "ANSI_WARNINGS",
			"ARITHABORT", "CONCAT_NULL_YIELDS_NULL", "QUOTED_IDENTIFIER", "NUMERIC_ROUNDABORT", "TEXTSIZE",
			"LANGUAGE", "DATEFIRST", "TRANSACTION", "IMPLICIT_TRANSACTIONS", "XACT_ABORT", "LOCK_TIMEOUT",
			"DEADLOCK_PRIORITY", "ANSI_NULL_DFLT_ON", "CURSOR_CLOSE_ON_COMMIT"
		};

		/// <summary>Splits a batch at top-level ';', before SET options and before EXEC.</summary>
		public static List<List<Tok>> Split(string batch)
		{
			List<Tok> toks = Tokenize(batch);
			List<List<Tok>> stmts = new List<List<Tok>>();
			List<Tok> cur = new List<Tok>();
			int depth = 0, setLeft = 0;
			Action flush = () => { if (cur.Any(t => t.Significant)) stmts.Add(cur); cur = new List<Tok>(); };
			for (int i = 0; i < toks.Count; i++)
			{
				Tok t = toks[i];
				if (!t.Significant) { cur.Add(t); continue; }
				if (t.IsPunct("(")) depth++;
				if (t.IsPunct(")")) depth--;
				if (depth == 0 && t.IsPunct(";")) { flush(); setLeft = 0; continue; }
				if (depth == 0 && setLeft == 0)
				{
					Tok next = NextSignificant(toks, i);
					bool startsSet = t.Is("SET") && next != null && next.Kind == TokKind.Word && SetOptions.Contains(next.Text);
					if (startsSet || t.Is("EXEC") || t.Is("EXECUTE"))
						flush();
					if (startsSet && !next.Is("TRANSACTION"))
						setLeft = 3;
				}
				cur.Add(t);
				if (setLeft > 0 && --setLeft == 0)
					flush();
			}
			flush();
			return stmts;
		}

		static Tok NextSignificant(List<Tok> toks, int i)
		{
			for (int j = i + 1; j < toks.Count; j++)
				if (toks[j].Significant) return toks[j];
			return null;
		}

		public static List<Tok> Sig(List<Tok> stmt) { return stmt.Where(t => t.Significant).ToList(); }

		public static string Text(IEnumerable<Tok> toks) { return string.Concat(toks.Select(t => t.Text)).Trim(); }

		/// <summary>An identifier as PostgreSQL should see it: quoted, and folded to lower case unless kept.</summary>
		public static string PgIdent(string name, bool keepCase)
		{
			return "\"" + (keepCase ? name : name.ToLowerInvariant()).Replace("\"", "\"\"") + "\"";
		}

		static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "nvarchar", "varchar" }, { "nchar", "char" }, { "ntext", "text" }, { "datetime", "timestamp(3)" },
			{ "datetime2", "timestamp" }, { "smalldatetime", "timestamp(0)" }, { "bit", "boolean" }, { "tinyint", "smallint" },
			{ "image", "bytea" }, { "varbinary", "bytea" }, { "uniqueidentifier", "uuid" }, { "money", "numeric(19,4)" }
		};

		static readonly HashSet<string> ClauseWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"where", "order", "group", "having", "join", "inner", "left", "right", "full", "cross", "on", "union",
			"limit", "as", "natural", "except", "intersect"
		};

		static int Matching(List<Tok> t, int open)
		{
			int depth = 0;
			for (int i = open; i < t.Count; i++)
			{
				if (t[i].IsPunct("(")) depth++;
				else if (t[i].IsPunct(")") && --depth == 0) return i;
			}
			return t.Count - 1;
		}

		/// <summary>Rewrites one statement (significant tokens) into PostgreSQL text.</summary>
		public static string ToPostgres(List<Tok> stmt)
		{
			List<Tok> t = new List<Tok>(stmt);
			string limit = null;
			for (int i = 0; i < t.Count; i++)
			{
				Tok k = t[i];
				Tok prev = i > 0 ? t[i - 1] : null;
				Tok next = i + 1 < t.Count ? t[i + 1] : null;
				bool qualified = (prev != null && prev.IsPunct(".")) || (next != null && next.IsPunct("."));
				// Besides bracket names and TOP, this chain turns @@trancount into the constant 0.
				// SQL Server would report the number of transactions the session has open.
				if (k.Kind == TokKind.Quoted && k.Text[0] == '[')
					t[i] = new Tok(TokKind.Quoted, PgIdent(k.Name, prev != null && prev.Is("AS")));
				else if (k.Kind == TokKind.Word && k.Text.Contains("#"))
					t[i] = new Tok(TokKind.Quoted, PgIdent(k.Text, false));
				else if (k.Kind == TokKind.Param && k.Text.Equals("@@trancount", StringComparison.OrdinalIgnoreCase))
					t[i] = new Tok(TokKind.Num, "0");
				else if (k.Is("top") && prev != null && (prev.Is("select") || prev.Is("distinct")) && next != null && next.Kind == TokKind.Num && limit == null)
				{
					// Only TOP directly after SELECT or DISTINCT, followed by a plain number,
					// becomes a trailing LIMIT. SQL Server also accepts TOP (expression) and TOP
					// with a parameter, and those stay unchanged here.
					limit = next.Text;
					t.RemoveRange(i, 2); i--;
				}
				else if ((k.Is("count") || k.Is("count_big")) && next != null && next.IsPunct("(") && !qualified)
				{
					int close = Matching(t, i + 1);
					t.Insert(close + 1, new Tok(TokKind.Word, " as " + (k.Is("count") ? "int" : "bigint") + ")"));
					t[i] = new Tok(TokKind.Word, "cast(count");
				}
				else if (k.Is("convert") && next != null && next.IsPunct("(") && !qualified)
				{
					// convert(type, expr) -> cast(expr as type)
					int close = Matching(t, i + 1), comma = -1, depth = 0;
					for (int j = i + 2; j < close && comma < 0; j++)
					{
						if (t[j].IsPunct("(")) depth++;
						else if (t[j].IsPunct(")")) depth--;
						else if (depth == 0 && t[j].IsPunct(",")) comma = j;
					}
					if (comma > 0)
					{
						List<Tok> type = t.GetRange(i + 2, comma - i - 2);
						List<Tok> expr = t.GetRange(comma + 1, close - comma - 1);
						List<Tok> repl = new List<Tok> { new Tok(TokKind.Word, "cast"), new Tok(TokKind.Punct, "(") };
						repl.AddRange(expr);
						repl.Add(new Tok(TokKind.Word, "as"));
						repl.AddRange(type);
						repl.Add(new Tok(TokKind.Punct, ")"));
						t.RemoveRange(i, close - i + 1);
						t.InsertRange(i, repl);
						i--;
					}
				}
				else if ((k.Is("decimal") || k.Is("numeric")) && !qualified && (next == null || !next.IsPunct("(")))
					t[i] = new Tok(TokKind.Word, "numeric(18,0)");
				else if ((k.Is("varchar") || k.Is("nvarchar") || k.Is("varbinary")) && i + 3 < t.Count && t[i + 1].IsPunct("(") && t[i + 2].Is("max") && t[i + 3].IsPunct(")"))
				{
					t.RemoveRange(i + 1, 3);
					t[i] = new Tok(TokKind.Word, k.Is("varbinary") ? "bytea" : "text");
				}
				else if (k.Kind == TokKind.Word && TypeNames.ContainsKey(k.Text) && !qualified)
				{
					if (k.Is("varbinary") && next != null && next.IsPunct("("))
						t.RemoveRange(i + 1, Matching(t, i + 1) - i);
					t[i] = new Tok(TokKind.Word, TypeNames[k.Text]);
				}
				else if (k.Is("identity") && prev != null && !prev.IsPunct(".") && !prev.Is("as"))
				{
					if (next != null && next.IsPunct("("))
						t.RemoveRange(i + 1, Matching(t, i + 1) - i);
					// The seed and increment of IDENTITY(seed, increment) are dropped. The column
					// then numbers from PostgreSQL's default start of 1 with a step of 1, not from
					// the values the DDL gave.
					t[i] = new Tok(TokKind.Word, "generated by default as identity");
				}
				else if (k.Is("information_schema") && i + 2 < t.Count && t[i + 1].IsPunct(".") && !(prev != null && prev.IsPunct(".")))
				{
					// INFORMATION_SCHEMA lists user objects only, the schema torderel as TORDEREL and T-SQL type names, as on SQL Server.
					string view = t[i + 2].Name.ToLowerInvariant();
					// Only these five views are rewritten; any other INFORMATION_SCHEMA view goes
					// to PostgreSQL's own, which also lists pg_catalog objects. In columns, data
					// types other than the four mapped come back in PostgreSQL's spelling, such as
					// boolean where SQL Server says bit.
					if (view == "tables" || view == "columns" || view == "key_column_usage" || view == "views" || view == "table_constraints")
					{
						Tok after = i + 3 < t.Count ? t[i + 3] : null;
						bool hasAlias = after != null && (after.Kind == TokKind.Word || after.Kind == TokKind.Quoted) && !ClauseWords.Contains(after.Text);
						bool hasAs = after != null && after.Is("as");
						string sub = "(select (jsonb_populate_record(null::information_schema." + view + ", to_jsonb(v) || jsonb_build_object('table_schema',"
							+ " case v.table_schema when 'torderel' then 'TORDEREL' else v.table_schema end)"
							+ (view == "columns" ? " || jsonb_build_object('data_type', case v.data_type when 'character varying' then 'varchar' when 'character' then 'char'"
								+ " when 'integer' then 'int' when 'timestamp without time zone' then 'datetime' else v.data_type end)" : "")
							+ ")).* from information_schema." + view
							+ " v where v.table_schema not in ('pg_catalog','information_schema'))"
							+ (hasAlias || hasAs ? "" : " as " + view);
						t.RemoveRange(i, 3);
						t.Insert(i, new Tok(TokKind.Word, sub));
					}
				}
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < t.Count; i++)
			{
				if (i > 0 && NeedsSpace(t[i - 1], t[i]))
					sb.Append(' ');
				sb.Append(t[i].Text);
			}
			if (limit != null)
				sb.Append(" limit ").Append(limit);
			return sb.ToString();
		}

		static bool NeedsSpace(Tok a, Tok b)
		{
			if (a.IsPunct(".") || b.IsPunct(".") || b.IsPunct(",") || b.IsPunct(")") || a.IsPunct("(") || a.IsPunct("::") || b.IsPunct("::"))
				return false;
			if (b.IsPunct("(") && (a.Kind == TokKind.Word || a.Kind == TokKind.Quoted))
				return false;
			return true;
		}

		/// <summary>
		/// Original spelling of the identifiers in the select list, so that result columns come back as
		/// the statement wrote them (PostgreSQL folds unquoted names to lower case, SQL Server keeps them);
		/// an alias after "as" wins over an earlier spelling of the same name.
		/// </summary>
		public static Dictionary<string, string> SelectListSpelling(List<Tok> stmt)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			int depth = 0;
			Tok prev = null;
			foreach (Tok t in stmt)
			{
				if (t.IsPunct("(")) depth++;
				else if (t.IsPunct(")")) depth--;
				else if (depth == 0 && t.Is("from")) break;
				else if (t.Kind == TokKind.Word && (!d.ContainsKey(t.Text.ToLowerInvariant()) || depth == 0 && prev.Is("as")))
					d[t.Text.ToLowerInvariant()] = t.Text;
				prev = t;
			}
			return d;
		}
	}
}
