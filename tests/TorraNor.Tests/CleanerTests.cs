/*
 * Each test builds a Cleaner, runs one App holding the processes under test, and waits through
 * TestPaths.WaitFor until IsRunning is false before it checks the counts and the data left behind.
 * The fixtures are a Firefox cookie database, a Chrome history database and Internet Explorer
 * typed-URL registry values. One test cancels a run partway through, and one round-trips the
 * cleaner selection through ConfigManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using torranor.client;
using Xunit;

namespace TorraNor.Tests
{
    /// <summary>
    /// Through Cleaner as the Cleaner page runs it: the checked processes grouped by app, with
    /// the cookie excludes set first, on traces laid out under the Mono paths.
    /// </summary>
    public class CleanerTests
    {
        readonly TestPaths _paths = new TestPaths();

        /// <summary>
        /// Run starts the work and returns, and waiting on IsRunning makes the counters final
        /// before the asserts.
        /// </summary>
        static void RunToEnd(Cleaner cleaner, Cleaner.Mode mode, params Cleaner.BaseAppProcess[] processes)
        {
            cleaner.Run(new List<Cleaner.App> { new Cleaner.App { Name = "App", Processes = new List<Cleaner.BaseAppProcess>(processes) } }, mode);
            TestPaths.WaitFor(() => !cleaner.IsRunning);
        }

        [Fact]
        public void FirefoxCookiesAreCountedThenCleanedKeepingExcludedDomains()
        {
            string profiles = _paths.Data + @"\Mozilla\Firefox\Profiles";
            Directory.CreateDirectory(profiles);
            Directory.CreateDirectory(_paths.Config + @"\Mozilla\Firefox\Profiles");
            string db = profiles + @"/p.default\cookies.sqlite";
            // Three cookies, one on the excluded domain: Analyze counts 2 and leaves all 3 rows,
            // then Clean deletes 2 and leaves only keep.example.
            TestPaths.Sql(db, "create table moz_cookies (id integer primary key, baseDomain text); insert into moz_cookies values (1,'keep.example'),(2,'ads.example'),(3,'track.example');");

            Cleaner cleaner = new Cleaner();
            cleaner.SetExcludes(new List<Cleaner.CookieExclude> { new Cleaner.CookieExclude { Domain = "keep.example" } });
            Firefox_Cookies cookies = new Firefox_Cookies();

            RunToEnd(cleaner, Cleaner.Mode.Analyze, cookies);
            Assert.Equal(2, cookies.ObjectsFound);
            Assert.Equal("n/a", cookies.ObjectsDeletedStr);
            Assert.Equal(3, TestPaths.Count(db, "moz_cookies"));

            RunToEnd(cleaner, Cleaner.Mode.Clean, cookies);
            Assert.Equal(2, cookies.ObjectsDeleted);
            Assert.Equal(1, TestPaths.Count(db, "moz_cookies where baseDomain = 'keep.example'"));
            Assert.Equal(1, TestPaths.Count(db, "moz_cookies"));
        }

        [Fact]
        public void ChromeHistoryIsCleaned()
        {
            string userData = _paths.Data + @"\Google\Chrome\User Data";
            Directory.CreateDirectory(userData);
            string db = userData + @"/Default\History";
            // 2 urls, 3 visits and 1 search term make 6 rows, and all 6 count as both found and
            // deleted.
            TestPaths.Sql(db, "create table urls (id integer); create table visits (id integer); create table keyword_search_terms (url_id integer);" +
                "insert into urls values (1),(2); insert into visits values (1),(2),(3); insert into keyword_search_terms values (1);");

            Chrome_InternetHistory history = new Chrome_InternetHistory();
            RunToEnd(new Cleaner(), Cleaner.Mode.Clean, history);

            Assert.Equal(6, history.ObjectsFound);
            Assert.Equal(6, history.ObjectsDeleted);
            Assert.Equal(0, TestPaths.Count(db, "urls") + TestPaths.Count(db, "visits") + TestPaths.Count(db, "keyword_search_terms"));
        }

        [Fact]
        public void InternetExplorerTypedUrlsAreCleanedFromTheRegistry()
        {
            // Writes to the real current-user registry; the two values give 2 found and 2 deleted,
            // and the key itself must remain, with no values.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\TypedURLs"))
            {
                key.SetValue("url1", "http://a.example/");
                key.SetValue("url2", "http://b.example/");
            }

            IE_RecentlyTypedUrls typed = new IE_RecentlyTypedUrls();
            RunToEnd(new Cleaner(), Cleaner.Mode.Clean, typed);

            Assert.Equal(2, typed.ObjectsFound);
            Assert.Equal(2, typed.ObjectsDeleted);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\TypedURLs"))
            {
                Assert.Empty(key.GetValueNames());
            }
        }

        /// <summary>
        /// A process that waits until the run is cancelled.
        /// </summary>
        class WaitingProcess : Cleaner.BaseAppProcess
        {
            public override string Name { get { return "Waiting"; } }
            public override string UniqueId { get { return "waiting"; } }
            public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
            {
                // Sleeps a fixed 10 seconds and does not check for cancellation.
                Thread.Sleep(10000);
            }
        }

        [Fact]
        public void CancelLeavesTheLaterProcessesCancelled()
        {
            WaitingProcess waiting = new WaitingProcess();
            Misc_FlashLSO later = new Misc_FlashLSO();
            Cleaner cleaner = new Cleaner();
            // Processes = { waiting, later } adds to the list that App already holds, so App must
            // create it; waiting runs first.
            cleaner.Run(new List<Cleaner.App> { new Cleaner.App { Name = "App", Processes = { waiting, later } } }, Cleaner.Mode.Clean);
            // Cancelling only once waiting is Running leaves later still ahead, so later ends
            // Cancelled while waiting finishes as Complete.
            TestPaths.WaitFor(() => waiting.State == Cleaner.BaseAppProcess.RunState.Running);

            cleaner.Cancel();
            TestPaths.WaitFor(() => !cleaner.IsRunning);

            Assert.False(cleaner.IsRunning);
            Assert.True(cleaner.Cancelled);
            Assert.Equal(Cleaner.BaseAppProcess.RunState.Complete, waiting.State);
            Assert.Equal(Cleaner.BaseAppProcess.RunState.Cancelled, later.State);
        }

        [Fact]
        public void CheckedItemsAreKeptByUniqueId()
        {
            ConfigManager.ConfigList selection = new ConfigManager.ConfigList();
            // The entries hold true, as listViewCleaner_ItemChecked writes them, but only the keys
            // are checked, as LoadCleaner reads them; ConfigManager.Instance is shared, so this
            // replaces the table for the whole program.
            selection.Set(new Firefox_Cookies().UniqueId, new ConfigManager.ConfigEntry(true));
            selection.Set(new Misc_FlashLSO().UniqueId, new ConfigManager.ConfigEntry(true));
            ConfigManager.Instance.SetTable(Main.CleanerSelectionTable, selection);

            ConfigManager.ConfigList back = ConfigManager.Instance.GetTable(Main.CleanerSelectionTable);
            Assert.Equal(2, back.Count);
            Assert.True(back.ContainsKey(new Misc_FlashLSO().UniqueId));
            Assert.False(back.ContainsKey(new Chrome_InternetHistory().UniqueId));
        }
    }
}
