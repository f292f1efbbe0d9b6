// Stand-in for the ADO.NET side of SQL Server Compact 4.0 (System.Data.SqlServerCe.dll).
// Only what Entity Framework 6 needs: a provider factory, a connection that accepts a SQL CE
// connection string, and command/transaction wrappers. All real work is handed on to
// MySql.Data (MySqlConnection/MySqlCommand/MySqlTransaction) talking to a MariaDB server.
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using MySql.Data.MySqlClient;

namespace System.Data.SqlServerCe
{
    /// <summary>Provider factory registered under "System.Data.SqlServerCe.4.0".</summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        private SqlCeProviderFactory() { }

        public override bool CanCreateDataSourceEnumerator => false;
        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand(new MySqlCommand());
        public override DbParameter CreateParameter() => new MySqlParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
    }

    /// <summary>
    /// Where the stand-in finds its server and how it names databases. Read from the environment
    /// on first use:
    ///   SQLCE_STANDIN_MYSQL      base MySql.Data connection string (server, port or socket, user,
    ///                            password); default "Server=127.0.0.1;Port=3307;Uid=standin;Pwd=standin"
    ///   SQLCE_STANDIN_DB_PREFIX  prefix for database names (default "")
    /// </summary>
    public static class SqlCeStandInSettings
    {
        static SqlCeStandInSettings()
        {
            // MySql.Data loads the interceptor with Type.GetType("<type>, SqlCeStandIn"); a plugin
            // loaded with LoadFrom is not found by name, so answer for our own assembly.
            var self = typeof(SqlCeStandInSettings).Assembly;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new Reflection.AssemblyName(e.Name).Name == self.GetName().Name ? self : null;
        }

        public static string BaseConnectionString { get; set; } =
            Environment.GetEnvironmentVariable("SQLCE_STANDIN_MYSQL")
            ?? "Server=127.0.0.1;Port=3307;Uid=standin;Pwd=standin";

        public static string DatabasePrefix { get; set; } =
            Environment.GetEnvironmentVariable("SQLCE_STANDIN_DB_PREFIX") ?? "";

        /// <summary>
        /// Maps "dir/Name.With.Dots.sdf" to a MariaDB database name, "Name_With_Dots_" plus a short
        /// hash of dir, so that each folder has a database of its own, as each .sdf file is one.
        /// </summary>
        public static string DatabaseNameFor(string dataSource)
        {
            var stem = Path.GetFileNameWithoutExtension(dataSource ?? "") ?? "";
            var sb = new StringBuilder(DatabasePrefix);
            foreach (var ch in stem)
                sb.Append(ch < 128 && (char.IsLetterOrDigit(ch) || ch == '_') ? ch : '_');
            if (sb.Length == 0) sb.Append("sqlce");
            if (!string.IsNullOrEmpty(dataSource))
            {
                using (var md5 = Security.Cryptography.MD5.Create())
                {
                    var folder = Path.GetDirectoryName(Path.GetFullPath(dataSource.Trim()));
                    var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(folder));
                    sb.Append('_').Append(BitConverter.ToString(hash, 0, 4).Replace("-", "").ToLowerInvariant());
                }
            }
            var name = sb.ToString();
            return name.Length > 64 ? name.Substring(name.Length - 64) : name;
        }

        /// <summary>Turns a SQL CE connection string into a MySql.Data one.</summary>
        public static string ToMySqlConnectionString(string sqlCeConnectionString, out string dataSource)
        {
            var ce = new DbConnectionStringBuilder { ConnectionString = sqlCeConnectionString ?? "" };
            dataSource = ce.TryGetValue("Data Source", out var ds) ? Convert.ToString(ds, CultureInfo.InvariantCulture)
                       : ce.TryGetValue("DataSource", out ds) ? Convert.ToString(ds, CultureInfo.InvariantCulture)
                       : "";
            var my = new MySqlConnectionStringBuilder(BaseConnectionString)
            {
                Database = DatabaseNameFor(dataSource),
                // MySqlProviderServices re-reads ConnectionString after Open (create/exists/token),
                // so the password must survive in it.
                PersistSecurityInfo = true,
                CharacterSet = "utf8mb4",
                CommandInterceptors = typeof(MariaDbCollationInterceptor).FullName + ", " + typeof(MariaDbCollationInterceptor).Assembly.GetName().Name,
            };
            if (ce.TryGetValue("SSCE:Default Lock Timeout", out var lockMs) || ce.TryGetValue("Default Lock Timeout", out lockMs))
            {
                // SQL CE lock timeout is in ms; use it as a floor for the command timeout (seconds).
                var seconds = (uint)Math.Max(30, Convert.ToInt64(lockMs, CultureInfo.InvariantCulture) / 1000);
                my.DefaultCommandTimeout = seconds;
            }
            // "File Mode", "Max Database Size", "Flush interval", "Persist Security Info" are file-engine
            // settings with no meaning here; they are accepted and ignored.
            return my.ConnectionString;
        }
    }

    /// <summary>A connection that takes a SQL CE connection string and holds a MySqlConnection.</summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = "";
        private string _dataSource = "";
        private MySqlConnection _inner;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>The MySqlConnection that does the work (created on first need).</summary>
        public MySqlConnection Inner
        {
            get
            {
                if (_inner == null)
                {
                    _inner = new MySqlConnection(SqlCeStandInSettings.ToMySqlConnectionString(_connectionString, out _dataSource));
                    _inner.StateChange += (s, e) => OnStateChange(e);
                }
                return _inner;
            }
        }

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                if (_inner != null && _inner.State != ConnectionState.Closed)
                    throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                _connectionString = value ?? "";
                _inner?.Dispose();
                _inner = null;
                SqlCeStandInSettings.ToMySqlConnectionString(_connectionString, out _dataSource);
            }
        }

        public override string Database => SqlCeStandInSettings.DatabaseNameFor(_dataSource);
        public override string DataSource => _dataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => _inner?.State ?? ConnectionState.Closed;
        public override int ConnectionTimeout => Inner.ConnectionTimeout;
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => _inner?.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            => new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.RepeatableRead : isolationLevel));

        protected override DbCommand CreateDbCommand() => new SqlCeCommand(Inner.CreateCommand()) { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _inner?.Dispose(); _inner = null; }
            base.Dispose(disposing);
        }
    }

    /// <summary>Wraps a MySQL transaction so that EF sees the wrapper connection.</summary>
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        public DbTransaction Inner { get; }

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner) { _connection = connection; Inner = inner; }

        protected override DbConnection DbConnection => _connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>
    /// Wraps a provider command (MySqlCommand, or the EF command MySql.Data.Entity builds) and
    /// unwraps connection and transaction on the way in.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand, ICloneable
    {
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;
        public DbCommand Inner { get; }

        public SqlCeCommand(DbCommand inner) { Inner = inner ?? throw new ArgumentNullException(nameof(inner)); }

        public override string CommandText { get => Inner.CommandText; set => Inner.CommandText = value; }
        public override int CommandTimeout { get => Inner.CommandTimeout; set => Inner.CommandTimeout = value; }
        public override CommandType CommandType { get => Inner.CommandType; set => Inner.CommandType = value; }
        public override bool DesignTimeVisible { get => Inner.DesignTimeVisible; set => Inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => Inner.UpdatedRowSource; set => Inner.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SqlCeConnection)value;
                Inner.Connection = _connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                _transaction = (SqlCeTransaction)value;
                Inner.Transaction = _transaction?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;
        protected override DbParameter CreateDbParameter() => Inner.CreateParameter();
        public override void Cancel() => Inner.Cancel();
        public override void Prepare() => Inner.Prepare();
        public override int ExecuteNonQuery() => Inner.ExecuteNonQuery();
        public override object ExecuteScalar() => Inner.ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Inner.ExecuteReader(behavior);

        public object Clone()
        {
            var innerClone = (DbCommand)((ICloneable)Inner).Clone();
            var clone = new SqlCeCommand(innerClone);
            if (_connection != null) clone.Connection = _connection;
            if (_transaction != null) clone.Transaction = _transaction;
            return clone;
        }

        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }
}
