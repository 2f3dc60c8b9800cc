/*
 * Stores application settings as strings in one SQLite table whose rows are keyed by a group name
 * and a key, reached through the static Instance. CreateDb must run first: it makes the database
 * file under the all-users application data folder, gives the Everyone group read, write and
 * delete rights on it, and creates the cfg table. A single value lives under the fixed key 'def'
 * in its group, while SetTable and GetTable replace and read a whole group as a ConfigList.
 * ConfigEntry keeps every value as text and converts on read, so text that does not parse as the
 * asked type reads as zero or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace torranor.client
{
    public class ConfigManager : SqLiteBase
    {
        /// <summary>
        /// Built when the class is first used; the setter lets callers put another instance in its
        /// place.
        /// </summary>
        private static ConfigManager _instance = new ConfigManager();
        public static ConfigManager Instance { get { return _instance; } set { _instance = value; } }

        public class ConfigList : Dictionary<string, ConfigEntry>
        {
            /// <summary>
            /// Adds or overwrites, so a repeated key keeps its last value instead of throwing as
            /// Dictionary.Add would.
            /// </summary>
            public void Set(string key, ConfigEntry val)
            {
                if (ContainsKey(key))
                {
                    this[key] = val;
                    return;
                }

                Add(key, val);
            }
        }
        public class ConfigEntry
        {
            /// <summary>
            /// Every typed setter stores text here; only Set(string) can put null into it.
            /// </summary>
            private string _val = string.Empty;

            public ConfigEntry(string val)
            {
                Set(val);
            }
            public ConfigEntry(int val)
            {
                Set(val);
            }
            public ConfigEntry(float val)
            {
                Set(val);
            }
            public ConfigEntry(double val)
            {
                Set(val);
            }
            public ConfigEntry(bool val)
            {
                Set(val);
            }


            public string GetString()
            {
                return _val;
            }
            public int GetInt()
            {
                int val = 0;
                // TryParse leaves 0 on failure, so "12" gives 12, while "abc" or an empty value
                // gives 0.
                int.TryParse(_val, out val);
                return val;
            }

            public float GetFloat()
            {
                float val = 0;
                float.TryParse(_val, out val);
                return val;
            }

            public double GetDouble()
            {
                double val = 0;
                double.TryParse(_val, out val);
                return val;
            }

            public bool GetBool()
            {
                // Booleans are stored as "1" or "0"; only text parsing to exactly 1 reads as true,
                // so "true", "2" or an empty value read false.
                int val = 0;
                int.TryParse(_val, out  val);
                return val == 1;
            }

            public void Set(string val) { _val = val; }
            public void Set(int val) { _val = val.ToString(); }
            /// <summary>
            /// ToString here and TryParse in GetFloat and GetDouble both use the current culture,
            /// so a value reads back under the same culture but its decimal separator may not parse
            /// under another.
            /// </summary>
            public void Set(float val) { _val = val.ToString(); }
            public void Set(double val) { _val = val.ToString(); }
            public void Set(bool val) { _val = val ? "1" : "0"; }
        }

        public static string BasePath 
        { 
            get 
            {
                
                // The folder is the shared all-users one, not a per-user folder.
                string basePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                return string.Format("{0}\\easy.cookie.cleaner", basePath);
            } 
        }

        public string DbPath
        {
            get
            {
                // Reading DbPath creates the folder when missing, so every connection built from
                // ConnString has a folder to hold the file.
                if (!Directory.Exists(BasePath))
                {
                    Directory.CreateDirectory(BasePath);        
                }

                return string.Format("{0}\\syscfg", BasePath);
            }
        }

        public string ConnString
        {
            get
            {
                return string.Format("Data Source={0};", DbPath);
            }
        }

        public void CreateDb()
        {
            if (!File.Exists(DbPath))
            {
                // An empty file is made first so its access rules can be set before SQLite opens
                // it; the using closes the handle at once.
                using(File.Create(DbPath))
                {
                }
                
                FileSecurity fileSecurity = File.GetAccessControl(DbPath);
                // WorldSid is the Everyone group; the rule grants it the listed rights on this
                // file alone, with no inheritance, and is added only when the file is created, not
                // to one that exists.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                fileSecurity.AddAccessRule(
                    new FileSystemAccessRule(everyone,
                                    FileSystemRights.ReadData
                                    | FileSystemRights.WriteData
                                    | FileSystemRights.AppendData
                                    | FileSystemRights.ReadExtendedAttributes
                                    | FileSystemRights.WriteExtendedAttributes
                                    | FileSystemRights.ExecuteFile
                                    | FileSystemRights.ReadAttributes
                                    | FileSystemRights.WriteAttributes
                                    | FileSystemRights.Delete
                                    | FileSystemRights.ReadPermissions
                                    | FileSystemRights.Synchronize,
                                    InheritanceFlags.None,
                                    PropagationFlags.None,
                                    AccessControlType.Allow));
                File.SetAccessControl(DbPath, fileSecurity);
            }
            
            using (SQLiteConnection conn = new SQLiteConnection(ConnString))
            {
                conn.Open();

                // The table is made only when missing, so calling CreateDb again keeps stored
                // settings; (tbl, key) is the primary key.
                if (!HasTable(conn, "cfg"))
                {
                    ExecScalar(conn, "create table cfg (tbl string, key string, value string, primary key(tbl, key));");
                }
            }
        }







        /// <summary>
        /// Each overload turns its default into the stored text form, then wraps either the stored
        /// text or that default, so GetSingleValue(t, true).GetBool() is true when nothing is
        /// stored.
        /// </summary>
        public ConfigEntry GetSingleValue(string table, string def)
        {
            string val = GetSingleString(table, def);
            return new ConfigEntry(val);
        }
        public ConfigEntry GetSingleValue(string table, int def)
        {
            string val = GetSingleString(table, def.ToString());
            return new ConfigEntry(val);
        }
        public ConfigEntry GetSingleValue(string table, bool def)
        {
            string val = GetSingleString(table, def ? "1" : "0");
            return new ConfigEntry(val);
        }
        public ConfigEntry GetSingleValue(string table, double def)
        {
            string val = GetSingleString(table, def.ToString());
            return new ConfigEntry(val);
        }



        public string GetSingleString(string table, string def = "")
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnString))
            {
                conn.Open();

                // Only the row with key 'def' is a group's single value; column 2 is value in the
                // (tbl, key, value) layout.
                string sql = "select * from cfg where tbl = @tbl and key='def';";
                using (SQLiteDataReader rdr = GetDataReader(conn, sql, new SQLiteParameter("@tbl", table)))
                {
                    if (!rdr.HasRows)
                    {
                        return def;
                    }


                    if (rdr.Read())
                    {
                        return rdr.GetValue(2).ToString();
                    }
                }

                return def;
            }
        }

        public void SetSingleValue(string table, int val)
        {
            SetSingleValue(table, new ConfigEntry(val));
        }
        public void SetSingleValue(string table, float val)
        {
            SetSingleValue(table, new ConfigEntry(val));
        }
        public void SetSingleValue(string table, double val)
        {
            SetSingleValue(table, new ConfigEntry(val));
        }
        public void SetSingleValue(string table, bool val)
        {
            SetSingleValue(table, new ConfigEntry(val));
        }
        public void SetSingleValue(string table, string val)
        {
            SetSingleValue(table, new ConfigEntry(val));
        }


        public void SetSingleValue(string table, ConfigEntry val)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnString))
            {
                conn.Open();

                // replace removes any row with the same (tbl, key) before inserting, so a group
                // holds at most one 'def' value.
                string sql = "replace into cfg (tbl, key, value) values (@tbl,'def',@value);";
                ExecScalar(conn, sql, new SQLiteParameter("@tbl", table), new SQLiteParameter("@value", val.GetString()));
            }
        }

        public void SetTable(string table, ConfigList values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnString))
            {
                conn.Open();

                // The delete and inserts share one transaction so the group is swapped whole. The
                // delete also removes any 'def' single value stored under the same group name, and
                // an empty list leaves the group empty.
                ExecScalar(conn, "begin transaction;");
                ExecScalar(conn, "delete from cfg where tbl = @tbl;", new SQLiteParameter("@tbl", table));
                foreach (KeyValuePair<string, ConfigEntry> pair in values)
                {
                    ExecScalar(conn, "insert into cfg (tbl,key,value) values (@tbl,@key,@value);", new SQLiteParameter("@tbl", table), new SQLiteParameter("@key", pair.Key), new SQLiteParameter("@value", pair.Value.GetString()));
                }
                ExecScalar(conn, "commit transaction;");
            }
        }


        public ConfigList GetTable(string table)
        {
            ConfigList list = new ConfigList();
            using (SQLiteConnection conn = new SQLiteConnection(ConnString))
            {
                conn.Open();

                string sql = "select * from cfg where tbl = @tbl;";
                using (SQLiteDataReader rdr = GetDataReader(conn, sql, new SQLiteParameter("@tbl", table)))
                {
                    if (!rdr.HasRows)
                    {
                        return list;
                    }


                    while (rdr.Read())
                    {
                        // Columns 1 and 2 are key and value; a 'def' row written by SetSingleValue
                        // comes back too, under the key 'def'.
                        string key = rdr.GetValue(1).ToString();
                        string val = rdr.GetValue(2).ToString();
                        // The primary key rules out duplicate keys within a group; the check keeps
                        // the first one regardless.
                        if (!list.ContainsKey(key))
                        {
                            list.Add(key, new ConfigEntry(val));
                        }
                    }
                }
            }

            return list;
        }
    }
}
