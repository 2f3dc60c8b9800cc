/*
 * Clears the browser's browsing history. It finds each file named History under the per-user local
 * application data folder, then deletes from three tables in every SQLite database found,
 * according to the cleaning mode passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;

namespace torranor.client
{
    public class Chrome_InternetHistory : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.ChromeDetector(); }
        }

        public override string Name
        {
            get { return "Internet History"; }
        }

        public override int ImageIndex
        {
            get { return 4; }
        }

        public override string UniqueId
        {
            get { return "f72fbc63-23e3-4bed-b162-5f257e22452a"; }
        }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            DiskUsage = -1;
            // A verbatim string, so both backslashes reach the regex, which reads them as one
            // literal backslash before the file name.
            string regexfilter = @"\\History$";
            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data";

            List<string> files = new List<string>();
            ListFiles(files, basePath, true, regexfilter);

            // The same file list gets three passes, one per table, each naming the column that
            // ProcessSQLiteDBs works by; urls is cleared last.
            ProcessSQLiteDBs(files, "visits", "id", mode, null);
            ProcessSQLiteDBs(files, "keyword_search_terms", "url_id", mode, null);
            ProcessSQLiteDBs(files, "urls", "id", mode, null);
        }
    }
}
