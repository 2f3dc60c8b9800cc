using System;
using System.Collections.Generic;

namespace torranor.client
{
    /// <summary>
    /// Flash Player local shared objects: every file under the shared-objects folder of the
    /// roaming application data folder, with its size. Excluded domains are kept.
    /// </summary>
    public class Misc_FlashLSO : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector { get { return new Cleaner.FlashDetector(); } }

        public override string Name { get { return "Flash Cookies"; } }
        public override int ImageIndex { get { return 6; } }
        public override string UniqueId { get { return "7E49147D-2C37-4D1A-BC41-9596A1BA4C52"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string folderToProcess = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Macromedia\Flash Player\#SharedObjects";
            ScanFolder(folderToProcess, mode, true, "", cookieExcludes);
        }
    }
}
