/*
 * Gives each test its own temporary data and config folders through XDG_DATA_HOME and
 * XDG_CONFIG_HOME, and offers static helpers that run SQL on a SQLite file, count a table's rows
 * and poll for a condition.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using torranor.client;

namespace TorraNor.Tests
{
    /// <summary>
    /// Points the per-user data folders at a new temporary folder and makes sure the settings
    /// database exists, as the start script does.
    /// </summary>
    public class TestPaths
    {
        public readonly string Data;
        public readonly string Config;

        public TestPaths()
        {
            // The Guid in N format keeps each instance's root apart; the environment variables are
            // process-wide, so the latest TestPaths decides where data goes.
            string root = Path.Combine(Path.GetTempPath(), "torranor-tests-" + Guid.NewGuid().ToString("N"));
            Data = root + "/data";
            Config = root + "/config";
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Config);

            // Under Mono CreateDb needs the file to exist (File.GetAccessControl is not supported).
            string db = new ConfigManager().DbPath;
            if (!File.Exists(db))
            {
                // Dispose closes the handle File.Create opens, leaving an empty file for CreateDb.
                File.Create(db).Dispose();
            }
            ConfigManager.Instance.CreateDb();
        }

        public static void Sql(string file, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};", file)))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // One call runs the whole script, which may hold several statements, as
                    // NetworkTests passes.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static long Count(string file, string table)
        {
            using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};", file)))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("select count(*) from " + table, conn))
                {
                    // SQLite returns count(*) as a 64-bit integer, hence the long cast.
                    return (long)cmd.ExecuteScalar();
                }
            }
        }

        public static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            // Polls every 20 ms for up to ten seconds and returns without error on timeout.
            while (!done() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
        }
    }
}
