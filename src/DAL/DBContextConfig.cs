/*
 * Entity Framework configuration that maps the SQL Server Compact 4.0 provider name to its
 * provider services.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServerCompact;

namespace Resto.Front.Api.MivoFen.DAL
{
    internal class DBContextConfig : DbConfiguration
    {
        public DBContextConfig()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }
}
