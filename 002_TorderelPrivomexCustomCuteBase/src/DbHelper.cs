/*
 * Wraps one SqlConnection and runs plain SQL text on it: statements, scalar queries, readers,
 * fully loaded DataTables and schema queries against INFORMATION_SCHEMA. Every constructor that
 * takes a connection or connection string opens it at once and can run an initial statement, so an
 * instance is ready as soon as it exists. Dispose or CloseConnectionSafe closes the connection and
 * drops the reference. Static helpers turn .NET values into SQL literal text for statements built
 * by concatenation, convert DBNull-bearing values back to strings, decimals and ints, and build
 * SQL Server connection strings. The execution methods log each statement and, on failure, log the
 * exception and SQL before rethrowing.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace Torderel.Privomex.Custom.CuteBase
{
    public class DbHelper :IDisposable
    {
        /// <summary>
        /// Owned by this instance: CloseConnectionSafe closes and disposes it and sets it to null,
        /// after which the execution methods have no connection to use.
        /// </summary>
        protected SqlConnection _conn = null;
        /// <summary>
        /// Starts as the shared default logger and is replaced only when a constructor receives a
        /// non-null log.
        /// </summary>
        public ILog Log = Torderel.Privomex.Custom.CuteBase.Log.instance;

        #region construction 
        /// <summary>
        /// default protected constructor. may be useful if derived class performs different way to setup the connection
        /// </summary>
        protected DbHelper(){}

        /// <summary>
        /// general access to the Connection. Usefull if Connection was set up by derived class
        /// </summary>
        public SqlConnection Connection
        {
            get { return _conn; }
            // Swaps the connection without opening or closing either the old one or the new one.
            set { _conn = value; }
        }

        /// <summary>
        /// default constructor. Construction of DBHelper on existing connection.
        /// </summary>
        /// <param name="connection"></param>
        public DbHelper(SqlConnection connection) : this(connection,null,null)
        {
        }
        /// <summary>
        /// construction of DBHelper on existing connection.
        /// set the logger
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="log"></param>
        public DbHelper(SqlConnection connection, ILog log):this(connection,log,null)
        {
        }
        /// <summary>
        /// construction of dbHelper with a connection. The connection is opened, the logger is set
        /// and an initial sql statement is executed
        /// </summary>
        /// <param name="connection">connection for subsequent statements</param>
        /// <param name="log">logger for DbHelper</param>
        /// <param name="initialSql">sql statement to execute the first time</param>
        public DbHelper(SqlConnection connection, ILog log, string initialSql)
        {
            if (log != null)
                this.Log = log;
            _conn = connection;
            // Open is called unconditionally, so the connection passed in must not already be
            // open. If initialSql fails, the exception leaves the constructor with the connection
            // still open.
            _conn.Open();
            if (!string.IsNullOrEmpty(initialSql))
            {
                ExecuteStmt(initialSql);
            }
        }

        /// <summary>
        /// construction of a DbHelper with a connection string. No logger is specified so the default logger is used
        /// for this DbHelper, no initial sql statement is performed
        /// </summary>
        /// <param name="connStr">connection to be setup</param>
        public DbHelper(string connStr) : this(connStr,null,null)
        {
        }
        /// <summary>
        /// Construction of a DbHelper with a connection string. the logger is set for DbHelper and an initial sql statement
        /// is performed immediately
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="log"></param>
        /// <param name="initialSql"></param>
        public DbHelper(string connStr, ILog log, string initialSql)
        {
            if ( log != null )
                this.Log = log;
            // Opens a new connection from connStr right away; a null or empty initialSql skips the
            // initial statement.
            _conn = new SqlConnection(connStr);
            _conn.Open();
            if (!string.IsNullOrEmpty(initialSql))
            {
                // the connection made here is closed again when the statement fails
                try
                {
                    ExecuteStmt(initialSql);
                }
                catch
                {
                    CloseConnectionSafe();
                    throw;
                }
            }

        }
        #endregion

        #region static functions

        /// <summary>
        /// converts a string into a string as used in sql statement i.e  xx -> 'xx'. Quotes in the String will be dublicated automatically
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetStrSql(String s)
        {
            // Both null and an empty string become the bare keyword null rather than '', so both
            // map to SQL NULL. For example, it's becomes 'it''s'.
            if (s == null || s.Length == 0)
                return "null";
            return "'" + s.Replace("'", "''") + "'";
        }

        /// <summary>
        /// converts a decimal fit to put in a sql statement with '.' (indepent from system settings
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string GetDecimalSql(decimal d)
        {
            // InvariantCulture forces a dot whatever the system culture, so 3.5m gives 3.5 even
            // where the current culture would write 3,5.
            return String.Format(CultureInfo.InvariantCulture, "{0:G}", d);
        }
        /// <summary>
        /// retrieves a string to put in a sql statement that encapsulates a date . note that only
        /// the date segment is used, not the time segment
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static String GetDateSql(DateTime date)
        {
            // Produces the eight digits yyyyMMdd in single quotes, with no separators. A value in
            // year 0001, such as DateTime.MinValue, is rewritten to year 1901 with the same month
            // and day, so MinValue gives '19010101'.
            string s= String.Format("'{0:yyyyMMdd}'", date);
            if ( s.StartsWith("'0001"))
                s = "'1901"+ s.Substring(5);
            return s;
        }

        /// <summary>
        /// format a date/time into the format used by MsAccess
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static String GetDateSqlAdo(DateTime date)
        {
            // Builds #MM/dd/yyyy#. For year 0001, the first seven characters (hash, month,
            // separator, day, separator) are kept and the year is replaced by 1901.
            string s = String.Format( "#{0:MM}/{0:dd}/{0:yyyy}#", date);
            if (s.EndsWith("0001#"))
                s = s.Substring(0,7)+ "1901#";
            return s;
        }

        /// <summary>
        /// return the value p ( that can be null) as string. if p is null subst is taken as result
        /// Nz == null if Zero
        /// </summary>
        /// <param name="p"></param>
        /// <param name="subst"></param>
        /// <returns></returns>
        public static string Nz(object p, string subst)
        {
            // Only DBNull is replaced by subst. A plain null reference yields an empty string
            // through the concatenation, and any other value yields its ToString text.
            if (p == System.DBNull.Value)
                return subst;
            return ""+p;
        }

        /// <summary>
        /// return the value p ( that can be null) as decimal. if p is null subst is taken as result.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="subst"></param>
        /// <returns></returns>
        public static decimal Nd(object p, decimal subst)
        {
            if (p == System.DBNull.Value)
                return subst;
            // Tries a direct unbox first, which succeeds only for a boxed decimal. Anything else,
            // such as a boxed int 5 or the string 5, falls through to parsing its text in the
            // current culture, and unparseable text gives subst.
            try {
                return (decimal)p;
            }
            catch (Exception ex ) {
            }
            decimal d; 
            if ( decimal.TryParse(""+p, out d))
                return d; 
            return subst;
        }
        public static int Nn(object p, int subst)
        {
            // Same three steps as Nd: DBNull gives subst, a boxed int is unboxed directly, and
            // other values are parsed as text. So a boxed long 7 gives 7, while the string 7.5
            // gives subst.
            if (p == System.DBNull.Value)
                return subst;
            try
            {
                return (int)p;
            }
            catch (Exception ex)
            {
            }
            int n;
            if (int.TryParse( "" +p, out n))
                return n;
            return subst;
        }

        #endregion

        #region close/dispose 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool cleanNative)
        {
            // CloseConnectionSafe returns at once when _conn is already null, so calling it more
            // than once has no further effect.
            if (cleanNative)
            {
                CloseConnectionSafe();
            }
            CloseConnectionSafe();
        }

        public void CloseConnectionSafe()
        {
            if (_conn == null)
                return;
            // Close is called only on an open connection. Dispose runs in every case, and _conn is
            // cleared so the helper can't reuse it.
            if (_conn.State == ConnectionState.Open)
                _conn.Close();
            _conn.Dispose();
            _conn = null;
        }
        #endregion

        #region generic functions

        /// <summary>
        /// returns the names of the tables in the given schema (dataset) 
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        public string[] GetTableNames(string schemaName)
        {
            // The schema name goes through GetStrSql, so a null or empty name compares
            // table_schema with NULL and returns no tables.
            string sql = "select TABLE_NAME " +
            " from " +
            "		INFORMATION_SCHEMA.TABLES " +
            " where " +
            "		table_schema = " + GetStrSql(schemaName);
             return GetResultColumn(sql);
        }

        /// <summary>
        /// get the meta-information (columns, primary key order, nullability, data types, defaults) for the tables
        /// of the given schema, sorted by table name and column order
        /// (for PK information see https://stackoverflow.com/questions/1830969/get-primary-key-for-a-column-when-using-information-schema)
        /// </summary>
        /// <param name="schemaName">schema of the tables</param>
        /// <param name="tableNames">tableNames as to be included ( if null all tables in the schema will be included)</param>
        public System.Data.DataTable GetDataDictionary(string schemaName, string[] tableNames)
        {
            StringBuilder sbTableNames = new StringBuilder();
            // Builds a quoted, comma-separated list for the IN filter, so names A and B become
            // 'A','B'. A null or empty array leaves the builder empty and the filter is omitted,
            // so every table of the schema is returned.
            if (tableNames != null)
            {
                for (int i = 0; i < tableNames.Length; i++)
                {
                    string tn = tableNames[i];
                    if (i > 0)
                        sbTableNames.Append(",");
                    sbTableNames.Append(GetStrSql(tn));
                }
            }
            // PK_ORDER is the column's position within the primary key, or '' when the column is
            // not part of it. The datatype column appends size or precision: a
            // varchar of length 50 gives varchar(50), precision 10 with scale 2 gives
            // decimal(10,2), and numeric with scale 0 gives numeric(10).
            string sql =
          " select " +
          "	c.TABLE_SCHEMA, c.TABLE_NAME, c.ORDINAL_POSITION, c.COLUMN_NAME " +
          "	, case when kc.ordinal_position is null then " +
          "		'' " +
          "	else " +
          "		cast(kc.ordinal_position as varchar) " +
          "	end " +
          "	as PK_ORDER " +
          "	, c.IS_NULLABLE " +
          "	, case when c.IS_NULLABLE='YES' then " +
          "		'OPTIONAL' " +
          "	else " +
          "		'MANDATORY' " +
          "	end as supply " +
          "	, c.data_type " +
          "	  + case when c.data_type like '%char' then " +
          "		 '('+ cast(c.character_maximum_length as varchar) + ')' " +
          "	else " +
          "		case when c.data_type = 'numeric' or c.data_type = 'decimal' then " +
          "			'(' " +
          "			+ cast(c.numeric_precision as varchar) " +
          "			+ case when c.numeric_scale > 0 " +
          "			then " +
          "				',' + cast(c.numeric_scale as varchar) " +
          "			else " +
          "				'' " +
          "			end " +
          "			+ ')' " +
          "		else " +
          "			'' " +
          "		end " +
          "	end as datatype " +
          "	,	c.COLUMN_DEFAULT " +
          "  , c.CHARACTER_MAXIMUM_LENGTH, c.NUMERIC_PRECISION, c.NUMERIC_SCALE " +
          "  , c.DATETIME_PRECISION " +
          " from " +
          "		INFORMATION_SCHEMA.COLUMNS c left join " +
          "		INFORMATION_SCHEMA.KEY_COLUMN_USAGE kc on	c.table_schema = kc.table_schema and	c.table_name = kc.table_name and c.column_name = kc.column_name " +
          "		and kc.constraint_name in (select tc.constraint_name from INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc " +
          "			where tc.table_schema = kc.table_schema and tc.table_name = kc.table_name and tc.constraint_type = 'PRIMARY KEY') " +
          " where " +
          "		c.TABLE_SCHEMA = " + GetStrSql(schemaName) +
          ((sbTableNames.Length > 0) ? 
          "     AND c.TABLE_NAME in (" + sbTableNames.ToString() + ")"
          : "") +
          " order by " +
          "		c.TABLE_NAME, c.ORDINAL_POSITION "
          ;

          return GetDataTable(sql);
        }

        /// <summary>
        /// reads the complete string data and puts into a string that is returned
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
		public string GetBlobString(string sql)
        {
            return GetBlobString(sql, 0);
        }

		public string GetBlobString(string sql, int srcColumnIdx)
        {
            Log.Debug(this, "GetBlobString", sql);
            System.Data.SqlClient.SqlDataReader rd = null;
            try
            {
                SqlCommand cmd = new SqlCommand(sql, _conn);
                // SequentialAccess streams column data instead of buffering whole rows, so the
                // value is read in pieces through GetChars.
                rd = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                StringBuilder sb = new StringBuilder();
                char[] buff = new char[1024];
                long fieldOffset = 0;

                while (rd.Read())
                {
                    // each row's value is read from its start
                    fieldOffset = 0;
                    while (true)
                    {
                        // Reads up to 1024 characters starting at fieldOffset, and the returned
                        // count is in characters. A return of 0 means the column is exhausted and
                        // ends the inner loop.
                        long charsRead = rd.GetChars(srcColumnIdx, fieldOffset, buff, 0, buff.Length);
                        if (charsRead > 0)
                        {
                            fieldOffset += charsRead;
                            // append chars
                            for (int i = 0; i < charsRead; i++)
                                sb.Append(buff[i]);
                            continue;
                        }
                        else
                            break;
                    }
                }
                return sb.ToString();
            }
            catch (Exception exc)
            {
                // The exception is logged together with the SQL text and then rethrown unchanged.
                Log.Error(this, "GetBlobString", exc);
                Log.Error("SQL:" + sql);
                throw;
            }
            finally
            {
                // closed also when a read fails, so the connection is free for the next command
                if (rd != null)
                    rd.Close();
            }
        }

        /// <summary>
        /// get the first row of the resultset of a select statement.
        /// </summary>
        /// <param name="sql"></param>
        public string[] GetResultRow(string sql)
        {
            DataTable dtbl = GetDataTable("temp",sql);
            // An empty result gives null rather than an empty array. Otherwise only the first row
            // is used and every value is turned into text, with DBNull giving an empty string.
            if (dtbl.Rows.Count == 0)
                return null;
            string[] sa = new string[dtbl.Columns.Count];
            for (int i = 0; i < dtbl.Columns.Count; i++)
            {
                sa[i] = "" + dtbl.Rows[0].ItemArray[i];
            }
            dtbl.Dispose();
            return sa;
        }
        /// <summary>
        /// get a single result column of a query into an string array
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string[] GetResultColumn(string sql)
        {
            // Takes column 0 of every row as text; an empty result gives an empty array, not null.
            DataTable dtbl = GetDataTable("temp",sql);
            string[] sa = new string[dtbl.Rows.Count];
            for (int i = 0; i < dtbl.Rows.Count; i++)
            {
                DataRow row = dtbl.Rows[i];
                sa[i] = "" + row[0];
            }
            dtbl.Dispose();
            return sa;
        }

        /// <summary>
        /// retrieve a single value such as count(*), max(..)
        /// </summary>
        /// <param name="sqlStmt"></param>
        /// <returns></returns>
        public object GetStmtScalar(string sqlStmt)
        {
            try
            {
                Log.Debug("Start ExecScalar: " + sqlStmt);
                SqlCommand cmd = new SqlCommand(sqlStmt, _conn);
                // ExecuteScalar returns the first column of the first row. It returns null when
                // there are no rows and DBNull.Value when that value is NULL.
                return cmd.ExecuteScalar();
            }
            catch (Exception exc)
            {
                Log.Error(this, "GetStmtScalar", exc);
                Log.Error("SQL:" + sqlStmt);
                throw;
            }
        }
        /// <summary>
        /// get a sql command for the sql  and the connection associated with this DbHelper
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public SqlCommand GetSqlCommand(string sql)
        {
            // The command is bound to the current connection but not executed; disposing it is
            // left to the caller.
            return new SqlCommand(sql,_conn);
        }

        /// <summary>
        /// get A dataAdapter with the given SQL comand and associated with the connection of this helper
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public SqlDataAdapter GetDataAdapter(string sql)
        {
            return new SqlDataAdapter(sql,_conn);
        }

        /// <summary>
        /// retrieve a data Reader that is positioned at start.
        /// the sql statement is executed immediately, so the connection is already busy until the reader is closed
        /// </summary>
        /// <param name="sqlStmt"></param>
        /// <returns></returns>
        public System.Data.SqlClient.SqlDataReader GetDataReader(string sqlStmt)
        {
            try
            {
                Log.Debug("Start SelectSQL: " + sqlStmt);
                SqlCommand cmd = new SqlCommand(sqlStmt, _conn);
                // The returned reader keeps the connection busy until the caller closes it, so no
                // other command can run on this helper meanwhile.
                return cmd.ExecuteReader();
            }
            catch (Exception exc)
            {
                Log.Error(this, "GetDataReader", exc);
                Log.Error("SQL:" + sqlStmt);
                throw;
            }
        }

        /// <summary>
        /// retrieve a datatable, that correspond to data of the sql statement. The command is executed and all data 
        /// are cached, so the connection is not blocked after this function has terminated.
        /// </summary>
        /// <param name="sqlStmt"></param>
        /// <returns></returns>
        public DataTable GetDataTable(string dtName, string sqlStmt)
        {
            // A null or empty name gives an unnamed table. Locale is set to the current culture,
            // which governs the table's string comparisons and sorting.
            DataTable ret = string.IsNullOrEmpty(dtName) ? new DataTable() : new DataTable(dtName);
            ret.Locale = CultureInfo.CurrentCulture; 
            System.Data.SqlClient.SqlDataReader rd = null;
            try
            {
                rd = GetDataReader(sqlStmt);
                ret.Load(rd);
            }
            catch (Exception exc)
            {
                // On failure, the reader is closed if it was opened, and then the exception is
                // rethrown.
                if (rd != null && !rd.IsClosed)
                {
                    rd.Close(); rd.Dispose();
                }
                throw;
            }
            return ret;
        }

        public DataTable GetDataTable(string sqlStmt)
        {
            return GetDataTable(null, sqlStmt);
        }

        /// <summary>
        /// execute statement that doesn't return result set, i.e. updates, insert, delete
        /// </summary>
        /// <param name="sqlStmt"></param>
        /// <returns></returns>
        public int ExecuteStmt(string sqlStmt)
        {
            try
            {
                Log.Debug("Start ExecSQL: " + sqlStmt);
                SqlCommand cmd = new SqlCommand(sqlStmt, _conn);
                // Returns the affected-row count reported by ExecuteNonQuery, which is -1 for
                // statements other than insert, update and delete.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Log.Error(this, "ExecuteStmt", exc);
                Log.Error("SQL:" + sqlStmt);
                throw;
            }

        }
        /// <summary>
        /// Builds a new table of the distinct combinations of the given columns, filtered and
        /// sorted through the source's DefaultView. The view's RowFilter and Sort are set
        /// temporarily and restored afterwards, so the caller's view settings survive the call.
        /// </summary>
        public static DataTable GetDistinctTable(DataTable dtSource, string[] columns, string filter, string sort)
        {
            DataView view = dtSource.DefaultView;
            string filterbefore = view.RowFilter;
            string sortBefore = view.Sort;
            view.RowFilter = filter;
            view.Sort = sort;
            DataTable dtDist = view.ToTable(true, columns);
            view.Sort = sortBefore;
            view.RowFilter = filterbefore;
            return dtDist;
        }

        /// <summary>
        /// build a connection string 
        /// </summary>
        /// <param name="instName">instance-name as used in Microsoft SQl server Management Studio Databaseengine</param>
        /// <param name="user">database user</param>
        /// <param name="password">database user password </param>
        public static string GetConnectString(string instName, string user, string password)
        {
            // Without dbPath no initial catalog is set, so the login's default database applies.
            return GetConnectString(instName,user,password,null);
        }

        /// <summary>
        /// build a connection string 
        /// </summary>
        /// <param name="instName">instance-name as used in Microsoft SQl server Management Studio Databaseengine</param>
        /// <param name="user">database user</param>
        /// <param name="password">database user password </param>
        /// <param name="dbPath">database to connect</param>
        public static string GetConnectString(string instName, string user, string password, string dbPath)
        {
            // The builder quotes and escapes each value, so a password containing ; or = doesn't
            // break the resulting string.
            SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
            cs.UserID = user;
            cs.Password = password;
            cs.DataSource = instName;
            if (!string.IsNullOrEmpty(dbPath))
                cs.InitialCatalog = Path.Combine(Path.GetDirectoryName(dbPath), Path.GetFileNameWithoutExtension(dbPath)).ToUpper();
            // SQL Server authentication with the given user and password is used, and no user
            // instance is started.
            cs.IntegratedSecurity = false;
            cs.UserInstance = false;
            return cs.ToString();
        }
        #endregion

    }
}
