/*
 * Adds a Cleaner item whose Run always reports one object found, and only in Clean mode starts
 * rundll32 with InetCpl.cpl, ClearMyTracksByProcess and the argument 16.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace torranor.client
{
    public class IE_AutoCompleteHistory : Cleaner.BaseAppProcess
    {
        public override Cleaner.AppDetector Detector { get { return new Cleaner.IEDetector(); } }

        // These are the displayname and iconid of the main parent branch.
        public override string Name { get { return "Saved Form Data"; } }
        public override int ImageIndex { get { return 1; } }

        public override string UniqueId { get { return "61E81B19-3BE0-4CD2-9E12-6E48BFE711FA"; } }

        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            // The found count is fixed at one and disk usage is set to -1 rather than measured.
            ObjectsFound = 1;
            DiskUsage = -1;

            if (mode == Cleaner.Mode.Clean)
            {
                try
                {
                    ProcessStartInfo si = new ProcessStartInfo("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess 16");
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo = si;
                    // The process is never awaited, so ObjectsDeleted becomes 1 once the launch
                    // succeeds; if the launch throws, the error is swallowed and ObjectsDeleted is
                    // left untouched.
                    proc.Start();
                    proc.Dispose();

                    ObjectsDeleted = 1;

                }
                catch {
                }
            }
        }
    }
}
