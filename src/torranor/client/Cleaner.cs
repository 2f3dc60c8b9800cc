/*
 * Builds lists of per-browser cleanup tasks and runs them on a background thread, either only
 * counting what each task finds (Analyze) or also deleting it (Clean). ListApps asks GetProcesses
 * for each browser's tasks, and AddProcess keeps a task only when its AppDetector, if it has one,
 * reports the application present. Run stores the chosen apps and mode and calls Start;
 * OnThreadLoop then resets every task's counters, runs each task's Run in order, and updates
 * PercentComplete and each task's RunState. The UI thread and the worker share counters, states
 * and flags through properties locked on _lock, and Cancel stops tasks that have not started yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace torranor.client
{
    public class Cleaner : ThreadBase
    {
        public enum Mode { Analyze, Clean }

        /// <summary>
        /// By default an application counts as installed and is never skipped; subclasses override
        /// Detect, ShouldSkip or both, using the helper checks below.
        /// </summary>
        public class AppDetector
        {
            public virtual bool Detect()
            {
                return true;
            }
            public virtual bool ShouldSkip()
            {
                return false;
            }

            /// <summary>
            /// Returns true when path opens as a subkey of key; a missing subkey gives null from
            /// OpenSubKey, and any exception, such as denied access, gives false.
            /// </summary>
            public bool CheckRegExists(Microsoft.Win32.RegistryKey key, string path)
            {
                try
                {
                    Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(path);
                    return (subKey != null);
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Matches name as a case-sensitive substring of each running process name, so "chrome"
            /// matches any process whose name merely contains it; returns on the first hit.
            /// </summary>
            public bool IsProcessOpen(string name)
            {
                System.Diagnostics.Process[] processlist = System.Diagnostics.Process.GetProcesses();

                foreach (System.Diagnostics.Process theprocess in processlist)
                {
                    if (theprocess.ProcessName.Contains(name))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Searches the machine-wide Uninstall entries for one whose DisplayName contains val,
            /// lower-casing both sides and trimming the display name; for example val "Firefox"
            /// becomes "firefox" and matches a DisplayName such as "Mozilla Firefox (x64)". Any
            /// exception, including a null val or a missing Uninstall key, is swallowed and
            /// reported as not found.
            /// </summary>
            public bool CheckUninstallReg(string val)
            {
                try
                {

                    val = val.ToLower();
                    string subkeyname = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                    Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkeyname);

                    // Subkey names are read first and the parent key is closed; each entry is then
                    // reopened by its full path.
                    string[] subkeys = key1.GetSubKeyNames();
                    key1.Close();

                    foreach (string subkey in subkeys)
                    {
                        string newname = subkeyname + "\\" + subkey;
                        Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(newname);
                        string[] valNames = key2.GetValueNames();

                        // Only the DisplayName value matters; the loop over value names just
                        // confirms it exists before it is read.
                        foreach (string valname in valNames)
                        {
                            if ((valname == "DisplayName") && (key2.GetValue("DisplayName") != null))
                            {
                                string str = key2.GetValue("DisplayName").ToString();
                                str = str.ToLower().Trim();
                                if (str.Contains(val))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                return false;
            }
        }

        /// <summary>
        /// Firefox counts as installed when any uninstall entry's display name contains "firefox".
        /// ShouldSkip is not overridden, so Firefox tasks also run while Firefox is open.
        /// </summary>
        public class FirefoxDetector : AppDetector
        {
            public override bool Detect()
            {
                return CheckUninstallReg("firefox");
            }
        }

        public class ChromeDetector : AppDetector
        {
            /// <summary>
            /// Chrome counts as installed when its per-user folder under LocalApplicationData
            /// exists.
            /// </summary>
            public override bool Detect()
            {
                string chromePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\";
                bool chromeExists = Directory.Exists(chromePath);
                return chromeExists;
            }
            /// <summary>
            /// While any process name contains "chrome", OnThreadLoop marks Chrome tasks Skipped
            /// instead of running them.
            /// </summary>
            public override bool ShouldSkip()
            {
                return IsProcessOpen("chrome");
            }
        }

        public class IEDetector : AppDetector
        {
            public override bool Detect()
            {
                // Internet Explorer counts as present when the current user's Internet Explorer
                // key exists.
                return CheckRegExists(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Microsoft\Internet Explorer");
            }
        }
        public class FlashDetector : AppDetector
        {
            public override bool Detect()
            {
                // Flash counts as present when a fixed class ID key exists under
                // HKEY_CLASSES_ROOT.
                return CheckRegExists(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\{D27CDB6E-AE6D-11cf-96B8-444553540000}");
            }
        }


        /// <summary>
        /// AdobeFlash, Opera and Safari have no case in GetProcesses, so their task lists come back
        /// empty.
        /// </summary>
        public enum Apps { InternetExplorer, Firefox, Opera, Safari, GoogleChrome, AdobeFlash, MiscApps, };


        // Base abstract object describing the various processes that
        // exist under an app.
        public class BaseAppProcess
        {
            /// <summary>
            /// Set by OnThreadLoop: Pending for every selected task before the run, Running while
            /// it executes, then Complete, Skipped or Cancelled.
            /// </summary>
            public enum RunState { None, Pending, Running, Complete, Cancelled, Skipped };
            private RunState _state = RunState.None;
            protected object _lock = new object();

            /// <summary>
            /// -1 means the count does not apply or was not taken; the *Str properties render it as
            /// "n/a".
            /// </summary>
            private int _objectsFound = -1;
            private long _diskUsage = -1;
            private int _objectsDeleted = -1;

            /// <summary>
            /// Null means the task is always offered and never skipped.
            /// </summary>
            public virtual AppDetector Detector { get { return null; } }

            /// <summary>
            /// Each counter accessor locks _lock so the UI thread can read values while the worker
            /// updates them. An increment such as ObjectsFound++ is a locked read followed by a
            /// separate locked write, not one locked step.
            /// </summary>
            public int ObjectsDeleted
            {
                get
                {
                    int ret;
                    lock (_lock)
                    {
                        ret = _objectsDeleted;
                    }
                    return ret;
                }
                set
                {
                    lock (_lock)
                    {
                        _objectsDeleted = value;
                    }
                }
            }

            public int ObjectsFound
            {
                get
                {
                    int ret;
                    lock (_lock)
                    {
                        ret = _objectsFound;
                    }
                    return ret;
                }
                set
                {
                    lock (_lock)
                    {
                        _objectsFound = value;
                    }
                }
            }

            public long DiskUsage
            {
                get
                {
                    long ret;
                    lock (_lock)
                    {
                        ret = _diskUsage;
                    }
                    return ret;
                }
                set
                {
                    lock (_lock)
                    {
                        _diskUsage = value;
                    }
                }
            }

            /// <summary>
            /// Subclasses must override this and Name, because the base getters throw.
            /// </summary>
            public virtual string UniqueId
            {
                get
                {
                    throw new Exception("handle this..");
                }
            }

            public string ObjectsFoundStr
            {
                get
                {
                    string ret;

                    lock (_lock)
                    {
                        // Uses group separators; for example 12345 becomes "12,345" under a
                        // culture that groups with commas.
                        ret = (_objectsFound == -1) ? "n/a" : string.Format("{0:n0}", _objectsFound);
                    }
                    return ret;
                }
            }

            public string ObjectsDeletedStr
            {
                get
                {
                    string ret;
                    lock (_lock)
                    {
                        ret =  (_objectsDeleted == -1) ? "n/a" : string.Format("{0:n0}", _objectsDeleted);
                    }
                    return ret;
                }
            }

            public string DiskUsageStr
            {
                get
                {
                    string ret;
                    lock (_lock)
                    {
                        ret =  (_diskUsage == -1) ? "n/a" : BO.Misc.FormatData(_diskUsage, false);
                    }
                    return ret;
                }
            }


            /// <summary>
            /// Opens each SQLite file in files, reads every row of table and counts it in
            /// ObjectsFound. In Clean mode it also deletes the rows whose key column equals the
            /// current row's key and adds one to ObjectsDeleted per row read. Files without the
            /// table are passed over. When domainField is set, rows whose domainField value matches
            /// any cookie exclude are neither counted nor deleted; with domainField empty the
            /// excludes are ignored.
            /// </summary>
            protected void ProcessSQLiteDBs(List<string> files, string table, string key, Mode mode, List<torranor.client.Cleaner.CookieExclude> cookieExcludes = null, string domainField = "")
            {
                List<Regex> excludes = new List<Regex>();

                if (cookieExcludes != null)
                {
                    foreach (Cleaner.CookieExclude entry in cookieExcludes)
                    {
                        Regex regex = new Regex(@".*" + entry.Domain + @".*");
                        excludes.Add(regex);
                    }
                }

                foreach (string file in files)
                {
                    // One connection per file; the using block closes it, including when the table
                    // is missing and the loop continues.
                    using (var sql = new System.Data.SQLite.SQLiteConnection(string.Format("Data Source={0};", file)))
                    {
                        sql.Open();
                        if (SqLiteBase.HasTable(sql, table) == false)
                        {
                            continue;
                        }
                        
                        // Table and column names are formatted into the SQL text because SQL
                        // cannot bind identifiers as parameters; only the key value is bound.
                        string query = string.Format("select * from {0}", table);
                        using (System.Data.SQLite.SQLiteDataReader r = SqLiteBase.GetDataReader(sql, query))
                        {
                            while (r.Read())
                            {
                                if (domainField.Length > 0)
                                {
                                    bool skip = false;
                                    string ck = r[domainField].ToString();
                                    // Every exclude is tested even after one matches; any match
                                    // skips the row.
                                    foreach (Regex regex in excludes)
                                    {
                                        if (regex.IsMatch(ck))
                                        {
                                            skip = true;
                                        }
                                    }
                                    if (skip == true)
                                    {
                                        continue;
                                    }
                                }

                                ObjectsFound++;
                                if (mode == Mode.Clean)
                                {
                                    // The delete runs on the same connection while the reader is
                                    // still open on the table. The key is compared as the string
                                    // read from the row, and every row carrying that key is
                                    // removed.
                                    int ordinal = r.GetOrdinal(key);
                                    string keyValue = r.GetValue(ordinal).ToString();
                                    string q = string.Format("delete from {0} where {1}=@key", table, key);
                                    using (var cmd = new System.Data.SQLite.SQLiteCommand(q, sql))
                                    {
                                        cmd.Parameters.AddWithValue("@key", keyValue);
                                        cmd.ExecuteScalar();
                                    }
                                    ObjectsDeleted++;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Appends to ret every file in folder, and in all subfolders when recursive is set,
            /// whose full path matches regex; an empty regex accepts every file. Directory.GetFiles
            /// throws when folder does not exist, and nothing here catches it.
            /// </summary>
            protected void ListFiles(List<string> ret, string folder, bool recursive, string regex = "")
            {
                string[] files = System.IO.Directory.GetFiles(folder);
                Regex x = null;
                if (regex.Length > 0)
                {
                    // The pattern is tested against the whole path that GetFiles returns, not just
                    // the file name, and is built again at each folder level.
                    x = new Regex(regex);
                }

                foreach (string file in files)
                {
                    if (x == null || x.IsMatch(file) == true)
                    {
                        ret.Add(file);
                    }
                }

                if (!recursive)
                {
                    return;
                }
                string[] folders = System.IO.Directory.GetDirectories(folder);
                foreach (string f in folders)
                {
                    ListFiles(ret, f, recursive, regex);
                }
            }

            /// <summary>
            /// Counts, and in Clean mode deletes, the files matching regex in folder and optionally
            /// its subfolders. Each matching file adds one to ObjectsFound and its length to
            /// DiskUsage before the exclude test, so excluded files are still counted but not
            /// deleted. Excludes are tested against the full file path.
            /// </summary>
            protected void ScanFolder(string folder, Mode mode, bool recursive, string regex = "", List<CookieExclude> excludes = null)
            {
                string[] files = System.IO.Directory.GetFiles(folder);
                Regex x = null;
                if (regex.Length > 0)
                {
                    x = new Regex(regex);
                }
                List<Regex> excluderegexs = new List<Regex>();

                if (excludes != null)
                {
                    foreach (Cleaner.CookieExclude entry in excludes)
                    {
                        Regex excludeRegex = new Regex(@".*" + entry.Domain + @".*");
                        excluderegexs.Add(excludeRegex);
                    }
                }

                foreach (string file in files)
                {
                    if (x == null || x.IsMatch(file) == true)
                    {
                        ObjectsFound++;
                        System.IO.FileInfo info = new FileInfo(file);
                        DiskUsage += info.Length;
                        // A file that cannot be deleted is passed over without notice, and
                        // ObjectsDeleted rises only after a successful Delete.
                        try
                        {
                            bool skip = false;
                            foreach (Regex excludeRegex in excluderegexs)
                            {
                                if (excludeRegex.IsMatch(info.FullName) == true)
                                {
                                    skip = true;
                                }
                            }
                            if (skip == true)
                            {
                                continue;
                            }


                            if (mode == Mode.Clean)
                            {
                                info.Delete();
                                ObjectsDeleted++;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                if (!recursive)
                {
                    return;
                }
                string[] folders = System.IO.Directory.GetDirectories(folder);
                foreach (string f in folders)
                {
                    // The original exclude list is passed down, so each level builds its exclude
                    // patterns again.
                    ScanFolder(f, mode, recursive, regex, excludes);
                }
            }

            public RunState State
            {
                get
                {
                    RunState ret;
                    lock (_lock)
                    {
                        ret = _state;
                    }
                    return ret;
                }
                set
                {
                    lock (_lock)
                    {
                        _state = value;
                    }
                }
            }
            public virtual string Name
            {
                get
                {
                    throw new Exception("not implemented");
                }
            }
            /// <summary>
            /// The base version does nothing, so a task without an override ends with the counters
            /// OnThreadLoop reset.
            /// </summary>
            public virtual void Run(Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
            {

            }

            /// <summary>
            /// The base returns image index 0.
            /// </summary>
            public virtual int ImageIndex
            {
                get
                {
                    return 0;
                }
            }
        }


        /// <summary>
        /// Holds a domain whose matching cookies or files are kept; ProcessSQLiteDBs and ScanFolder
        /// use Domain as a regular expression fragment.
        /// </summary>
        public class CookieExclude
        {
            public string Domain
            {
                get
                {
                    return _domain;
                }
                set
                {
                    _domain = value;
                }
            }

            string _domain = string.Empty;
        }


        public class App
        {
            public string Name = string.Empty;
            /// <summary>
            /// Holds only the tasks that passed detection in AddProcess.
            /// </summary>
            public List<BaseAppProcess> Processes = new List<BaseAppProcess>();
        }
        /// <summary>
        /// Run sets _apps and _mode before Start, and the worker reads them in OnThreadLoop;
        /// _excludes is set only through SetExcludes.
        /// </summary>
        List<App> _apps = null;
        List<CookieExclude> _excludes = null;
        Mode _mode = Mode.Analyze;
        bool _wasActive = false;


        /// <summary>
        /// Cancelled, PercentComplete, WasActive and AppList lock the inherited _lock, so the UI
        /// thread can poll them while the worker writes them.
        /// </summary>
        public bool Cancelled
        {
            get
            {
                bool ret;
                lock (_lock)
                {
                    ret = _cancelled;
                }
                return ret;
            }
            set
            {
                lock (_lock)
                {
                    _cancelled = value;
                }
            }
        }
        
        private double _percentComplete = 0d;  // 0 -> 100
        public double PercentComplete
        {
            get
            {
                double val;
                lock (_lock)
                {
                    val = _percentComplete;
                }
                return val;
            }
            set
            {
                lock (_lock)
                {
                    _percentComplete = value;
                }
            }
        }

        bool _cancelled = false;


        /// <summary>
        /// Run sets this to true, and nothing in this class clears it.
        /// </summary>
        public bool WasActive
        {
            get
            {
                bool ret;
                lock (_lock)
                {
                    ret = _wasActive;
                }
                return ret;
            }
            set
            {
                lock (_lock)
                {
                    _wasActive = value;
                }
            }
        }


        public List<Cleaner.App> AppList
        {
            get
            {
                List<Cleaner.App> ret;
                lock (_lock)
                {
                    ret = _apps;
                }
                return ret;
            }
            set
            {
                lock (_lock)
                {
                    _apps = value;
                }
            }
        }


        /// <summary>
        /// Builds a fresh list on each call and runs every detector again; on a machine without
        /// Firefox, for example, the Firefox entry is still returned with an empty task list.
        /// Safari and Opera always get empty lists because GetProcesses has no case for them.
        /// </summary>
        public static List<App> ListApps()
        {
            return new List<App> {
                new App
                {
                    Name = "Internet Explorer",
                    Processes = GetProcesses(Cleaner.Apps.InternetExplorer)
                },
                new App
                {
                    Name = "Firefox",
                    Processes = GetProcesses(Cleaner.Apps.Firefox)
                },
                new App
                {
                    Name = "Google Chrome",
                    Processes = GetProcesses(Cleaner.Apps.GoogleChrome)
                },
                new App
                {
                    Name = "Safari",
                    Processes = GetProcesses(Cleaner.Apps.Safari)
                },
                new App
                {
                    Name = "Opera",
                    Processes = GetProcesses(Cleaner.Apps.Opera)
                },
                new App
                {
                    Name = "Miscellaneous",
                    Processes = GetProcesses(Cleaner.Apps.MiscApps)
                },
            };
        }

        /// <summary>
        /// Does nothing unless the worker is running. Setting ExitThread makes OnThreadLoop mark
        /// each remaining task Cancelled instead of running it. The task already running carries
        /// on, and if the interrupt surfaces inside its Run, OnThreadLoop's catch absorbs it and
        /// the task is still marked Complete.
        /// </summary>
        public void Cancel()
        {
            if (IsRunning == false)
            {
                return;
            }
            ExitThread = true;
            Cancelled = true; 
            
            lock (_lock)
            {
                _thread.Interrupt();
            }
        }

        /// <summary>
        /// Drops null tasks and tasks whose detector reports the application absent; tasks without
        /// a detector are always kept. Detect runs once per task here, so each of the five Firefox
        /// tasks repeats the uninstall registry scan.
        /// </summary>
        static void AddProcess(List<BaseAppProcess> ret, BaseAppProcess process)
        {
            if (process == null)
            {
                return;
            }
            if (process.Detector != null)
            {    
                bool detect = process.Detector.Detect();
                if (detect == false)
                {
                    return;
                }
            }
            ret.Add(process);
        }

        /// <summary>
        /// Creates the tasks for one application in display order. Firefox_InternetCache and
        /// Firefox_Session are not listed here.
        /// </summary>
        static List<BaseAppProcess> GetProcesses(Apps app)
        {
            List<BaseAppProcess> ret = new List<BaseAppProcess>();

            switch (app)
            {
                case Apps.InternetExplorer:
                    AddProcess(ret, new IE_TempInternetFiles());
                    AddProcess(ret, new IE_Cookies());
                    AddProcess(ret, new IE_History());
                    AddProcess(ret, new IE_AutoCompleteHistory());
                    AddProcess(ret, new IE_SavedPasswords());
                    AddProcess(ret, new IE_RecentlyTypedUrls());
                    break;
                case Apps.Firefox:
                    AddProcess(ret, new Firefox_InternetHistory());
                    AddProcess(ret, new Firefox_Cookies());
                    AddProcess(ret, new Firefox_AutoCompleteHistory());
                    AddProcess(ret, new Firefox_DownloadHistory());
                    AddProcess(ret, new Firefox_Passwords());
                    break;
                case Apps.MiscApps:
                    AddProcess(ret, new Misc_FlashLSO());
                    break;
                case Apps.GoogleChrome:
                    AddProcess(ret, new Chrome_InternetHistory());
                    AddProcess(ret, new Chrome_InternetCookies());
                    AddProcess(ret, new Chrome_DownloadHistory());
                    AddProcess(ret, new Chrome_Passwords());
                    break;
            }
            return ret;
        }



        /// <summary>
        /// Throws if a run is already in progress. Call SetExcludes first, because each task
        /// receives _excludes as it stands at the moment that task runs.
        /// </summary>
        public void Run(List<Cleaner.App> apps, Cleaner.Mode mode)
        {
            if (IsRunning == true)
            {
                throw new Exception("Cleaner is already running");
            }
            Cancelled = false;
            PercentComplete = 0d;

            _apps = apps;
            _mode = mode;
            WasActive = true;

            Start();
        }

        /// <summary>
        /// The first pass puts every task in Pending, counts the tasks into maxVal and resets the
        /// counters: DiskUsage and ObjectsFound to 0, and ObjectsDeleted to 0 in Clean mode or -1
        /// in Analyze mode so that it shows "n/a". The second pass runs the tasks in order.
        /// </summary>
        protected override bool OnThreadLoop()
        {
            double maxVal = 0;
            double curPos = 0;

            foreach (Cleaner.App app in _apps)
            {
                foreach (Cleaner.BaseAppProcess process in app.Processes)
                {
                    process.State = Cleaner.BaseAppProcess.RunState.Pending;
                    maxVal++;
                    process.DiskUsage = 0;
                    process.ObjectsDeleted = (_mode == Mode.Clean) ? 0 : -1;
                    process.ObjectsFound = 0;
                }
            }

            foreach (Cleaner.App app in _apps)
            {
                foreach (Cleaner.BaseAppProcess process in app.Processes)
                {
                    if (ExitThread == false)
                    {
                        process.State = BaseAppProcess.RunState.Running;
                        // An exception from a task ends only that task, which keeps the counts it
                        // reached and is still marked Complete.
                        try
                        {
                            // A skipped task keeps its reset counters and stays Skipped after the
                            // progress update.
                            if (process.Detector != null && process.Detector.ShouldSkip())
                            {
                                process.State = BaseAppProcess.RunState.Skipped;
                            }
                            else
                            {
                                process.Run(_mode, _excludes);
                            }
                        }
                        catch (Exception)
                        {

                        }
                        // Skipped and failed tasks also advance progress, but cancelled ones do
                        // not. With four tasks, PercentComplete goes 25, 50, 75, 100.
                        curPos++;
                        PercentComplete = (curPos / maxVal) * 100d;
                        if (process.State != BaseAppProcess.RunState.Skipped)
                        {
                            process.State = BaseAppProcess.RunState.Complete;
                        }
                    }
                    else
                    {
                        process.State = BaseAppProcess.RunState.Cancelled;
                    }
                }
            }
            // Forces 100 even after a cancel. With an empty app list maxVal stays 0, and the
            // division inside the loop never runs.
            PercentComplete = 100d;

            ExitThread = true;
            return false;
        }

        /// <summary>
        /// Stores the given list itself, and the worker reads it during the run.
        /// </summary>
        public void SetExcludes(List<CookieExclude> list)
        {
            _excludes = list;
        }
    }
}
