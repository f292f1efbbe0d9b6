/*
 * Entity Framework context over a SQL Server Compact file in the host's data storage directory,
 * under a subfolder named after this assembly. Each construction builds the connection string,
 * which creates that folder on the way, then sets the migrations initializer and creates the
 * database file if it is missing. The root path comes from PluginContext.Integration, so that
 * context must be ready before the first PluginDbContext is made.
 */
using Resto.Front.Api.MivoFen.DAL.Models;
using System.Data.Entity;
using System.IO;
using System.Reflection;

namespace Resto.Front.Api.MivoFen.DAL
{
    [DbConfigurationType(typeof(DBContextConfig))]
    internal class PluginDbContext : DbContext
    {
        #region private members
        private const string ConnectionStringFormat = @"Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";
        private static string _storageFolderPath = null;

        private static string ConnectionString => string.Format(ConnectionStringFormat, DatabaseFileFullPath);
        private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);
        private static string StorageFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }
                
                // This runs on every read, not only the first, so a folder removed after the path
                // was cached is created again.
                Directory.CreateDirectory(_storageFolderPath);
                return _storageFolderPath;
            }
        }
        private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;
        private static string DbFileName => Assembly.GetExecutingAssembly().GetName().Name + ".sdf";
        private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();
        #endregion
        
        public DbSet<CacheRegisterState> CacheRegisterStates { get; set; }

        public PluginDbContext() : base(ConnectionString)
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<PluginDbContext, Migrations.Configuration>());
            Database.CreateIfNotExists();
        }
    }
}
