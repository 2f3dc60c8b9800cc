/*
 * Defines the Firefox cleanup tasks that Cleaner runs. Most tasks gather one named SQLite file
 * from every profile under both the LocalApplicationData and ApplicationData
 * Mozilla\Firefox\Profiles folders with ListFiles. They then pass that list to ProcessSQLiteDBs,
 * which counts or deletes the rows of one table, and they set DiskUsage to -1 because rows, not
 * files, are removed. Firefox_Session instead deletes whole files through ScanFolder, and
 * Firefox_InternetCache does no work of its own. Each Detector access returns a new
 * FirefoxDetector.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using MiscUtil.IO;
using System.Xml;



namespace torranor.client
{
    /// <summary>
    /// Firefox process
    /// </summary>
    public class Firefox_InternetCache : Cleaner.BaseAppProcess
    {
        /// <summary>
        /// Only identity and detector are overridden; Run is the empty base version, so this task
        /// counts and deletes nothing.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Internet Cache";
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override string UniqueId
        {
            get
            {
                return "2e0ab406-f9f3-4113-a46f-ae8007bf63a2";
            }
        }
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.FirefoxDetector(); }
        }
    }

    public class Firefox_InternetHistory : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Internet History";
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override string UniqueId
        {
            get
            {
                return "9214DC4F-6024-464B-9018-BF62A1BE2E12";
            }
        }
        /// <summary>
        /// Returns a new detector on each access; AddProcess and OnThreadLoop each read it.
        /// </summary>
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            // Set before any file work so the size shows as "n/a", overriding the 0 that
            // OnThreadLoop stored.
            this.DiskUsage = -1;

            // Anchored to the end of the full path after a backslash, so only files named
            // places.sqlite (the dot matching any character) are taken; "places.sqlite-wal" does
            // not match.
            string regexstr = @"\\places.sqlite$";

            // windows 7
            string folder1 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            List<string> files = new List<string>();
            // Directory.GetFiles throws if this folder is absent, which ends Run here;
            // OnThreadLoop absorbs the exception, and the ApplicationData folder is then not
            // searched.
            this.ListFiles(files, folder1, true, regexstr);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            // Appends to the same list, so the profiles from both roots are handled together in
            // each table pass.
            this.ListFiles(files, folder2, true, regexstr);

            // Each call re-reads every file, so ObjectsFound is the sum over the four tables: for
            // example 100 visits, 20 favicons, 5 input entries and 60 places give 185.
            this.ProcessSQLiteDBs(files, "moz_historyvisits", "id", mode);
            this.ProcessSQLiteDBs(files, "moz_favicons", "id", mode);
            // Rows are deleted by place_id, so one delete removes every input history row for that
            // place.
            this.ProcessSQLiteDBs(files, "moz_inputhistory", "place_id", mode);
            this.ProcessSQLiteDBs(files, "moz_places", "id", mode);
        }
    }


    public class Firefox_Cookies : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Internet Cookies";
            }
        }

        public override string UniqueId
        {
            get
            {
                return "8B87CF1B-FDCE-488E-AECD-17859D48317F";
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }


        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            this.DiskUsage = -1;

            string regexstr = @"\\cookies.sqlite$";

            // windows 7
            string folder1 = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            List<string> files = new List<string>();
            this.ListFiles(files, folder1, true, regexstr);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            this.ListFiles(files, folder2, true, regexstr);

            // Rows whose baseDomain matches a cookie exclude are neither counted nor deleted; this
            // is the only Firefox task that passes the excludes on.
            this.ProcessSQLiteDBs(files, "moz_cookies", "id", mode, cookieExcludes,"baseDomain");
        }
    }

    public class Firefox_AutoCompleteHistory : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Saved Form Data";
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override string UniqueId
        {
            get
            {
                return "5AEAED5C-B227-42D4-9F55-06A73F5AA43D";
            }
        }

        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            this.DiskUsage = -1;

            string regexstr = @"\\formhistory.sqlite$";

            // windows 7
            string folder1 = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            List<string> files = new List<string>();
            this.ListFiles(files, folder1, true, regexstr);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            this.ListFiles(files, folder2, true, regexstr);

            // Counts or clears every row of moz_formhistory in each profile's formhistory.sqlite.
            this.ProcessSQLiteDBs(files, "moz_formhistory", "id", mode);

        }

    }

    public class Firefox_DownloadHistory : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Download History";
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }

        public override string UniqueId
        {
            get
            {
                return "DBA425B3-F951-4749-AB4F-915ECCC05785";
            }
        }


        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            this.DiskUsage = -1;

            string regexstr = @"\\downloads.sqlite$";

            // windows 7
            string folder1 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            List<string> files = new List<string>();
            this.ListFiles(files, folder1, true, regexstr);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            this.ListFiles(files, folder2, true, regexstr);

            // Counts or clears every row of moz_downloads in each profile's downloads.sqlite.
            this.ProcessSQLiteDBs(files, "moz_downloads", "id", mode);
        }
    }

    public class Firefox_Session : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Session History";
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }

        public override string UniqueId
        {
            get
            {
                return "590B9AD4-EF49-4FA3-BA73-9BC2B96F8D6D";
            }
        }

        /// <summary>
        /// Deletes whole files rather than rows and leaves DiskUsage at the 0 that OnThreadLoop
        /// set, so matching file sizes are summed. The pattern is unanchored and tested against the
        /// full path, so every file inside a folder whose name contains "sessionstore" also
        /// matches. GetProcesses does not add this task.
        /// </summary>
        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string regexstr = @"sessionstore.*";

            // windows 7
            string folder1 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            ScanFolder(folder1, mode, true, regexstr, null);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            ScanFolder(folder2, mode, true, regexstr, null);
        }
    }

    public class Firefox_Passwords : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get
            {
                return "Saved Passwords";
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 2;
            }
        }
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FirefoxDetector(); } }
        public override string UniqueId
        {
            get
            {
                return "408EDEF3-B6C8-4FE2-9BEB-9B0F6D9351B8";
            }
        }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            this.DiskUsage = -1;

            string regexstr = @"\\signons.sqlite$";

            // windows 7
            string folder1 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
            List<string> files = new List<string>();
            this.ListFiles(files, folder1, true, regexstr);

            // xp
            string folder2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
            this.ListFiles(files, folder2, true, regexstr);

            // Counts or clears every stored login row in each profile's signons.sqlite.
            this.ProcessSQLiteDBs(files, "moz_logins", "id", mode);
        }
    }
}
