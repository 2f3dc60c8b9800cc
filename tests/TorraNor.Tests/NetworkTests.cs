/*
 * Seeds a SQLite file at the monitored path with process, connection, log and stats rows, starts
 * an UpdateManager and polls until its lists fill, then checks grouping, order and totals. Each
 * test begins with that file deleted, so the missing-database test sees none. The chart test only
 * checks that drawing does not throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using torranor.client;
using Xunit;

namespace TorraNor.Tests
{
    /// <summary>
    /// Through UpdateManager as the window polls it, on a service database written from the
    /// stand-in's schema at the path the client reads.
    /// </summary>
    public class NetworkTests
    {
        readonly string _db = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\torranor.com\sysstate";

        public NetworkTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test;
            // File.Delete does nothing when the file is absent.
            File.Delete(_db);
        }

        [Fact]
        public void MonitorReadsProcessesConnectionsRateTotalsLogAndTodaysThreats()
        {
            // Packs the local date into an eight-digit yyyymmdd integer, the key form the stats
            // rows below use.
            int today = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
            TestPaths.Sql(_db, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            // The 500 filler rows and yesterday's row would push any total past 7, so only a read
            // of today's row alone gives the expected threat count.
            TestPaths.Sql(_db, @"
                insert into processes values ('p1','firefox',10,'alice',100,1000);
                insert into processes values ('p2','mail',20,'bob',50,500);
                insert into connections values ('c1',10,3000000000,2,30,300,'a.example',443,'192.0.2.1');
                insert into connections values ('c2',10,3,4,70,700,'b.example',80,'192.0.2.2');
                insert into connections values ('c3',20,5,6,50,500,'c.example',993,'192.0.2.3');
                insert into connections values ('c4',99,7,8,1,1,'orphan.example',1,'192.0.2.4');
                insert into log values ('l1',1,0,'2026-01-01 10:00:00','older');
                insert into log values ('l2',2,1,'2026-01-02 10:00:00','newer');
                with recursive n(x) as (select 1 union all select x+1 from n where x<500) insert into stats select 20000000+x,0,3 from n;
                insert into stats values (" + (today - 1) + @",0,3);
                insert into stats values (" + today + ",0,7);");

            UpdateManager manager = new UpdateManager();
            manager.Start();
            // The lists fill after Start returns; WaitFor gives up silently after ten seconds,
            // leaving the asserts below to report it.
            TestPaths.WaitFor(() => manager.ListProcesses().Count == 2 && manager.ListLogEntries().Count == 2);

            List<UpdateManager.EasyProcess> processes = manager.ListProcesses();
            Assert.Equal(new[] { "a.example", "b.example" }, processes.Single(p => p.Name == "firefox").Connections.Select(c => c.Host));
            // 3000000000 exceeds Int32.MaxValue, so this checks the byte count survives as a
            // 64-bit value.
            Assert.Equal(3000000000, processes.Single(p => p.Name == "firefox").Connections[0].DataSent);
            Assert.Equal("c.example", processes.Single(p => p.Name == "mail").Connections.Single().Host);

            UpdateManager.EasyConnection orphan = manager.ListConnections().Single(c => c.Host == "orphan.example");
            // c4's pid 99 matches no process, yet it still appears in ListConnections.
            Assert.Null(orphan.ProcessId);

            UpdateManager.EasyDataTick tick = manager.GetTickHistory()[0];
            // 150 and 1500 are 100+50 and 1000+500 from the process rows; the connections those
            // processes own sum the same, while adding orphan c4 would give 151 and 1501.
            Assert.Equal(150, tick.DataSendRate);
            Assert.Equal(1500, tick.DataRecvRate);

            // l2 has the later timestamp, so entries come back newest first.
            Assert.Equal(new[] { "newer", "older" }, manager.ListLogEntries().Select(e => e.Message));
            Assert.Equal(7, manager.getStat(UpdateManager.Stat.StatType.ThreatCount));
        }

        [Fact]
        public void ChartPaintsASlotNotYetFilledAndAFourthSeries()
        {
            QuickChart chart = new QuickChart { Width = 300, Height = 135 };
            // Slots 1 and 2 never get data.
            chart.SetDataCount(4);
            chart.SetData(0, new double[] { 1, 2 });
            chart.SetData(3, new double[] { 3, 4 });
            using (Bitmap bitmap = new Bitmap(300, 135))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 135));
            }
        }

        [Fact]
        public void MissingDatabaseLeavesTheListsEmpty()
        {
            UpdateManager manager = new UpdateManager();
            manager.Start();
            // Empty lists are also the state right after Start, so there is nothing for WaitFor to
            // wait on.
            Thread.Sleep(1500);

            Assert.True(manager.IsRunning);
            Assert.Empty(manager.ListProcesses());
            Assert.Empty(manager.ListConnections());
            Assert.Empty(manager.ListLogEntries());
            Assert.Empty(manager.GetTickHistory());
            Assert.Equal(0, manager.getStat(UpdateManager.Stat.StatType.ThreatCount));
        }
    }
}
