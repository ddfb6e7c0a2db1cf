/*
 * SQL Server stand-in for tests and local runs: a small TDS server on 127.0.0.1 that hands every
 * statement to a PostgreSQL cluster through Npgsql. One PostgreSQL database per SQL Server database
 * name ("master" is the cluster's default database "postgres"), each with schema torderel and
 * search_path torderel,public. Settings: SQLSTANDIN_PORT (TDS port, default 14330) and
 * SQLSTANDIN_PGPORT (PostgreSQL port on 127.0.0.1, default 15432).
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
	static class Program
	{
		public static int PgPort;
		static readonly HashSet<string> Prepared = new HashSet<string>();

		static int Setting(string name, int dflt)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? dflt : int.Parse(v);
		}

		static void Main(string[] args)
		{
			int port = Setting("SQLSTANDIN_PORT", 14330);
			PgPort = Setting("SQLSTANDIN_PGPORT", 15432);
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", PostgreSQL on 127.0.0.1:" + PgPort);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Thread t = new Thread(() => new Session(client).Run());
				t.IsBackground = true;
				t.Start();
			}
		}

		public static string ConnectionString(string pgDatabase)
		{
			return "Host=127.0.0.1;Port=" + PgPort + ";Username=postgres;Database=" + pgDatabase
				+ ";Search Path=torderel,public;Include Error Detail=true;Command Timeout=0";
		}

		/// <summary>The PostgreSQL database that stands for a SQL Server database name.</summary>
		public static string PgDatabase(string sqlName)
		{
			if (string.IsNullOrEmpty(sqlName) || sqlName.Equals("master", StringComparison.OrdinalIgnoreCase))
				return "postgres";
			StringBuilder sb = new StringBuilder();
			foreach (char c in sqlName.ToLowerInvariant())
				sb.Append((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') ? c : '_');
			string s = sb.ToString();
			if (s.Length > 63)
				s = s.Substring(s.Length - 54) + "_" + ((uint)sqlName.GetHashCode()).ToString("x8");
			return s;
		}

		/// <summary>
		/// Creates the database when it does not exist, and gives it schema torderel plus the T-SQL
		/// pieces PostgreSQL lacks: LEN(), "+" on strings and integers as bit (boolean) values.
		/// </summary>
		public static void EnsureDatabase(string pgDatabase)
		{
			lock (Prepared)
			{
				if (Prepared.Contains(pgDatabase))
					return;
				using (NpgsqlConnection c = new NpgsqlConnection(ConnectionString("postgres")))
				{
					c.Open();
					NpgsqlCommand q = new NpgsqlCommand("select count(*) from pg_database where datname = @n", c);
					q.Parameters.AddWithValue("n", pgDatabase);
					if (Convert.ToInt64(q.ExecuteScalar()) == 0)
						new NpgsqlCommand("create database " + TSql.PgIdent(pgDatabase, true), c).ExecuteNonQuery();
				}
				using (NpgsqlConnection c = new NpgsqlConnection(ConnectionString(pgDatabase)))
				{
					c.Open();
					new NpgsqlCommand(
						"create schema if not exists torderel;\n" +
						"create or replace function public.len(text) returns integer language sql immutable as $$ select length(rtrim($1)) $$;\n" +
						"do $$ begin if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then " +
						"create operator public.+ (leftarg = text, rightarg = text, function = textcat); end if; end $$;\n" +
						// T-SQL bit takes 1 and 0: a bit column is boolean here, and integers convert to it implicitly
						"update pg_cast set castcontext = 'i' where castsource = 'integer'::regtype and casttarget = 'boolean'::regtype;", c).ExecuteNonQuery();
				}
				Prepared.Add(pgDatabase);
			}
		}

		public static void DropDatabase(string pgDatabase)
		{
			lock (Prepared)
			{
				NpgsqlConnection.ClearAllPools();
				using (NpgsqlConnection c = new NpgsqlConnection(ConnectionString("postgres")))
				{
					c.Open();
					new NpgsqlCommand("drop database if exists " + TSql.PgIdent(pgDatabase, true) + " with (force)", c).ExecuteNonQuery();
				}
				Prepared.Remove(pgDatabase);
			}
		}
	}
}
