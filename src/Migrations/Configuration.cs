/*
 * Migration settings for PluginDbContext: only explicit migrations run, the context key is fixed,
 * and no seed data is added.
 */
using System.Data.Entity.Migrations;

namespace Resto.Front.Api.MivoFen.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<Resto.Front.Api.MivoFen.DAL.PluginDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            ContextKey = "Resto.Front.Api.MivoFen.DAL.PluginDbContext";
        }

        protected override void Seed(Resto.Front.Api.MivoFen.DAL.PluginDbContext context)
        {
        }
    }
}
