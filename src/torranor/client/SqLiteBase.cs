/*
 * Static helpers that run SQL on a connection the caller has already opened and still owns,
 * binding optional named parameters. Each helper builds and disposes its own command, and the
 * reader helpers return an open reader that the caller must dispose.
 */
using System.Data.SQLite;

namespace torranor.client
{
    public class SqLiteBase : ThreadBase
    {
        public static SQLiteDataReader GetDataReader(SQLiteConnection conn, string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = sql;
                return cmd.ExecuteReader();
            }
        }

        public static SQLiteDataReader GetDataReader(SQLiteConnection conn, string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteReader();
            }
        }

        public static void ExecScalar(SQLiteConnection conn, string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = sql;
                // ExecuteScalar's result is dropped, so these helpers serve statements run for
                // their effect, such as create, replace and transaction control.
                cmd.ExecuteScalar();
            }
        }

        public static void ExecScalar(SQLiteConnection conn, string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteScalar();
            }
        }

        public static bool HasTable(SQLiteConnection conn, string table)
        {
            // True when sqlite_master has any row with that name, which also matches an index or
            // view of the same name.
            using (SQLiteDataReader rdr = GetDataReader(conn, "select * from sqlite_master where name = @name;", new SQLiteParameter("@name", table)))
            {
                return rdr.HasRows;
            }
        }
    }
}
