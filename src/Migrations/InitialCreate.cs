/*
 * Empty migration: Up and Down do nothing, so applying or reverting it changes no schema.
 */
namespace Resto.Front.Api.MivoFen.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
