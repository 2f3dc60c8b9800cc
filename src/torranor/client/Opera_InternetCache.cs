/*
 * Clears three of the browser's cache folders under the per-user local application data folder,
 * handing each to the base class's ScanFolder with the cleaning mode.
 */
using System;
using System.Collections.Generic;

namespace torranor.client
{
    public class Opera_InternetCache : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Internet Cache"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "9B4BE3C5-D0D3-439E-840B-184A39192BA0"; }
        }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string cache_0 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\opera\opera\cache";
            string cache_1 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\opera\opera\icons\cache";
            string cache_2 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\opera\opera\opcache";

            // The folders are scanned one after another with the same mode and the same true flag,
            // whose meaning ScanFolder defines.
            ScanFolder(cache_0, mode, true);
            ScanFolder(cache_1, mode, true);
            ScanFolder(cache_2, mode, true);
        }
    }
}
