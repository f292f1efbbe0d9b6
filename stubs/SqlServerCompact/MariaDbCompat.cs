// Part of the SQL Server Compact stand-in (see SqlCeAdoNet.cs).
// MySql.Data 6.9.x builds its collation-id -> charset map from SHOW COLLATION on every Open
// (Driver.LoadCharacterSets). Against MariaDB 10.11 that breaks twice:
//  * MariaDB >= 10.10 lists UCA-14 collations with Id NULL -> Convert.ToInt32 fails on Open with
//    "Object cannot be cast from DBNull to other types";
//  * MariaDB >= 10.6 names the 3-byte charset "utf8mb3" -> reading any utf8 column (the history
//    table's nvarchar columns are utf8) fails with "Character set 'utf8mb3' is not supported".
// MySql.Data's own command-interceptor hook is set up before the driver configures itself, so it
// can answer that one query with a cleaned list (no NULL ids, utf8mb3 reported as utf8).
using System.Data;
using MySql.Data.MySqlClient;

namespace System.Data.SqlServerCe
{
    public sealed class MariaDbCollationInterceptor : BaseCommandInterceptor
    {
        public override bool ExecuteReader(string sql, CommandBehavior behavior, ref MySqlDataReader returnValue)
        {
            if (!string.Equals(sql?.Trim(), "SHOW COLLATION", StringComparison.OrdinalIgnoreCase)) return false;
            // Nested calls are not intercepted again (CommandInterceptor.insideInterceptor).
            var cmd = new MySqlCommand(
                "SELECT COLLATION_NAME AS `Collation`, " +
                "IF(CHARACTER_SET_NAME = 'utf8mb3', 'utf8', CHARACTER_SET_NAME) AS `Charset`, ID AS `Id` " +
                "FROM information_schema.COLLATIONS WHERE ID IS NOT NULL", ActiveConnection);
            returnValue = cmd.ExecuteReader(behavior);
            return true;
        }
    }
}
