/*
 * Three Chrome cleaner tasks, each reporting ChromeDetector as its detector. Each one collects the
 * paths under the Chrome User Data folder in local application data that match one file name, then
 * hands them to the base ProcessSQLiteDBs helper with a table name and a column name. Only the
 * cookie task passes the exclude list and a host column, so excludes affect cookies alone. Each
 * Run sets DiskUsage to -1 before it scans.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows.Forms;

namespace torranor.client
{
    public class Chrome_InternetCookies : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.ChromeDetector(); }
        }

        public override string Name { get { return "Internet Cookies"; } }
        public override int ImageIndex { get { return 4; } }
        public override string UniqueId { get { return "68a9dcba-13b6-4c8d-9816-e194efbb1131"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            DiskUsage = -1;
            // As a regex this is a backslash followed by Cookies at the end of the path, so a file
            // named exactly Cookies matches, while ExtensionCookies or Cookies-journal do not.
            String regexfilter = "\\\\Cookies$";

            String folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderToProcess += @"\Google\Chrome\User Data";

            List<string> ChromeFiles = new List<string>();
            // ListFiles adds each path under the folder that matches the regex to ChromeFiles; the
            // true argument is passed as is.
            ListFiles(ChromeFiles, folderToProcess, true, regexfilter);
            // Table cookies and column creation_utc, plus the caller's excludes paired with
            // host_key; the other Chrome tasks pass null and an empty string here instead.
            ProcessSQLiteDBs(ChromeFiles, "cookies", "creation_utc", mode, cookieExcludes, "host_key");
        }

    }

    public class Chrome_DownloadHistory : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.ChromeDetector(); }
        }

        public override string Name { get { return "Download History"; } }
        public override int ImageIndex { get { return 4; } }
        public override string UniqueId { get { return "d2ad178c-171d-4136-b4b4-a042a0d27e76"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            DiskUsage = -1;
            // Anchored so the "History-journal" companion file is not opened as a database.
            String regexfilter = "\\\\History$";

            String folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderToProcess += @"\Google\Chrome\User Data";

            List<string> ChromeFiles = new List<string>();
            ListFiles(ChromeFiles, folderToProcess, true, regexfilter);
            // No excludes apply to downloads: null and an empty host column are passed.
            ProcessSQLiteDBs(ChromeFiles, "downloads", "id", mode, null, "");
        }

    }

    public class Chrome_Passwords : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.ChromeDetector(); }
        }

        public override string Name { get { return "Saved Passwords"; } }
        public override int ImageIndex { get { return 4; } }
        public override string UniqueId { get { return "66937e4e-8753-4a4d-9a86-32044a1401d1"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            DiskUsage = -1;
            // The space is literal in the regex, so only a file named exactly Login Data at the
            // end of a path matches.
            String regexfilter = "\\\\Login Data$";

            String folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderToProcess += @"\Google\Chrome\User Data";

            List<string> ChromeFiles = new List<string>();
            ListFiles(ChromeFiles, folderToProcess, true, regexfilter);
            // Table logins with column origin_url; as with downloads, no excludes are applied.
            ProcessSQLiteDBs(ChromeFiles, "logins", "origin_url", mode, null, "");
        }

    }
}
