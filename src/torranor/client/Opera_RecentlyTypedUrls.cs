/*
 * Hands the typed_history.xml file in the browser's local and roaming application data folders to
 * the base class's ScanFolder, with the cleaning mode.
 */
using System;
using System.Collections.Generic;

namespace torranor.client
{
    public class Opera_RecentlyTypedUrls : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Recently Typed URLs"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "D8D3316F-5618-4FEF-BA35-41FC816A6315"; }
        }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string folder_0 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\opera\opera";
            string folder_1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\opera\opera";

            // Both folders get the same file name as the filter, so a copy in either place is
            // covered.
            ScanFolder(folder_0, mode, true, "typed_history.xml");
            ScanFolder(folder_1, mode, true, "typed_history.xml");
        }
    }
}
