/*
 * Internet Explorer cleaner tasks, each reporting IEDetector as its detector. Three of them hand a
 * Windows shell folder (the internet cache, history or cookies) to the base ScanFolder helper, and
 * only the cookie task passes the exclude list. Typed URLs are counted and removed as values of a
 * registry key under the current user. Saved passwords are counted as a single object and cleared
 * by starting rundll32 with an InetCpl.cpl entry point. In any mode other than Clean, the registry
 * and process tasks only count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;

namespace torranor.client
{
    public class IE_TempInternetFiles : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.IEDetector(); }
        }

        public override string Name { get { return "Temporary Internet Files"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            // Environment.SpecialFolder.InternetCache resolves to the current user's cache folder.
            string folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            // No exclude list is passed, so nothing in the cache is spared.
            ScanFolder(folderToProcess, mode, true, "", null);

        }

        public override int ImageIndex { get { return 1; } }
        public override string UniqueId { get { return "BE121096-1B43-4D12-9DBB-DB8C23494222"; } }

    }

    public class IE_History : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.IEDetector(); }
        }

        public override string Name { get { return "Browse History"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.History);
            ScanFolder(folderToProcess, mode, true, "", null);

        }

        public override int ImageIndex { get { return 1; } }
        public override string UniqueId { get { return "3B181E9D-E44E-4C1A-B348-3198E55133C2"; } }

    }

    public class IE_Cookies : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.IEDetector(); }
        }

        public override string Name { get { return "Internet Cookies"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string folderToProcess = System.Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
            // The only ScanFolder call here that passes the caller's exclude list.
            ScanFolder(folderToProcess, mode, true, "", cookieExcludes);

        }

        public override int ImageIndex { get { return 1; } }
        public override string UniqueId { get { return "7C2A9BDA-619C-4BC0-A60A-16BF15C5F759"; } }

    }

    public class IE_RecentlyTypedUrls : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.IEDetector(); }
        }

        public override string Name { get { return "Recently Typed URLs"; } }
        public override int ImageIndex { get { return 1; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            DiskUsage = -1;

            // OpenSubKey returns null when the key is absent: then there is nothing to count.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\TypedURLs", true);
            if (regKey == null)
                return;
            // The key was opened with write access (true), which DeleteValue needs. Each value
            // name under it counts as one found object.
            String[] typedUrls = regKey.GetValueNames();

            // ObjectsFound is the full count, while ObjectsDeleted rises only on a successful
            // delete: with 5 values and 1 failed delete, ObjectsDeleted ends at 4.
            ObjectsFound = typedUrls.Length;
            if (mode == Cleaner.Mode.Clean)
            {
                foreach (String urlKey in typedUrls)
                {
                    try
                    {
                        regKey.DeleteValue(urlKey);
						 ObjectsDeleted++;
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Reached in every mode, so the key is released after a count-only run too.
            regKey.Close();

        }

        public override string UniqueId { get { return "514C9FFD-8389-43E3-A97E-8322E4CF62B4"; } }
    }

    public class IE_SavedPasswords : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector
        {
            get { return new Cleaner.IEDetector(); }
        }

        public override string Name { get { return "Saved Passwords"; } }
        public override int ImageIndex { get { return 1; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            // The real number of saved entries is never read; one object is always reported.
            ObjectsFound = 1;
            DiskUsage = -1;

            if (mode == Cleaner.Mode.Clean)
            {
                try
                {
                    
                    // The process is started and not waited for; Dispose releases the local
                    // Process object without ending the child. ObjectsDeleted = 1 therefore means
                    // the launch succeeded, not that clearing finished.
                    Process myProcess = new Process();
                    myProcess.StartInfo.FileName = "rundll32.exe";
                    myProcess.StartInfo.Arguments = "InetCpl.cpl,ClearMyTracksByProcess 32";
                    myProcess.Start();
                    myProcess.Dispose();
                    ObjectsDeleted = 1;
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// A failed launch is caught above, leaving ObjectsDeleted at its prior value.
        /// </summary>
        public override string UniqueId { get { return "EF1813E5-53B5-450E-AA8E-8C972FC5E87E"; } }

    }

}
