/*
 * Drives the client shell: the single-instance event that lets a second start show the first
 * window, hide-on-close, repeated Cleaner runs over Flash shared objects with one excluded domain,
 * and the XML round trip of a service response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using proxy.torranor.BO;
using torranor.client;
using Xunit;

namespace TorraNor.Tests
{
    public class ShellTests
    {
        readonly TestPaths _paths = new TestPaths();

        [Fact]
        public void SecondStartSignalsTheFirstWhichShowsItsWindow()
        {
            Event first = new Event();
            Assert.False(first.EventAlreadyExists());

            // As Program.Main binds them.
            Main form = new Main();
            // Reading Handle creates the native window before the form is bound to the event.
            IntPtr hWnd = form.Handle;
            form.eventSignalled = new EventSignalledHandler(form.evnt_EventSignalled);
            first.SetObject(form);

            Event second = new Event();
            // The first Event is still alive, so the second one detects it and signals it.
            Assert.True(second.EventAlreadyExists());
            second.SignalEvent();

            // DoEvents runs inside the wait so messages queued for the form are processed on this
            // thread while Visible is polled.
            TestPaths.WaitFor(() => { Application.DoEvents(); return form.Visible; });
            Assert.True(form.Visible);
        }

        [Fact]
        public void ClosingTheShownWindowOnlyHidesIt()
        {
            Main form = new Main();
            form.Show();
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);

            form.Show();
            Assert.True(form.Visible);
        }

        [Fact]
        public void CleanerRunsAgainAfterAnEndedRunAndCountsFlashObjects()
        {
            string folder = _paths.Config + @"\Macromedia\Flash Player\#SharedObjects";
            Directory.CreateDirectory(folder + "/X/ads.example");
            Directory.CreateDirectory(folder + "/X/keep.example");
            // Files of 300 and 200 bytes give the expected 2 objects found and 500 bytes of disk
            // usage.
            File.WriteAllBytes(folder + "/X/ads.example/a.sol", new byte[300]);
            File.WriteAllBytes(folder + "/X/keep.example/k.sol", new byte[200]);

            Misc_FlashLSO flash = new Misc_FlashLSO();
            List<Cleaner.App> apps = new List<Cleaner.App> { new Cleaner.App { Name = "Miscellaneous", Processes = { flash } } };
            Cleaner cleaner = new Cleaner();
            // keep.example is excluded, yet Analyze still counts its file; only the Clean run
            // spares it.
            cleaner.SetExcludes(new List<Cleaner.CookieExclude> { new Cleaner.CookieExclude { Domain = "keep.example" } });

            // Two Analyze runs check that a finished run can start again and that counts restart
            // rather than doubling to 4 and 1000.
            for (int run = 0; run < 2; run++)
            {
                cleaner.Run(apps, Cleaner.Mode.Analyze);
                TestPaths.WaitFor(() => !cleaner.IsRunning);
                Assert.Equal(Cleaner.BaseAppProcess.RunState.Complete, flash.State);
                Assert.Equal(2, flash.ObjectsFound);
                Assert.Equal(500, flash.DiskUsage);
            }

            cleaner.Run(apps, Cleaner.Mode.Clean);
            TestPaths.WaitFor(() => !cleaner.IsRunning);
            // Only the non-excluded file is deleted, so one object goes and k.sol stays.
            Assert.Equal(1, flash.ObjectsDeleted);
            Assert.False(File.Exists(folder + "/X/ads.example/a.sol"));
            Assert.True(File.Exists(folder + "/X/keep.example/k.sol"));
        }

        [Fact]
        public void ServiceResponseRoundTripsThroughXml()
        {
            XmlApi.ServersResponse servers = new XmlApi.ServersResponse();
            servers.Servers.Add(new XmlApi.ServerEntry { Id = 1, Name = "Oslo", Code = "NO", MainIp = "192.0.2.1", Enabled = true });
            servers.Servers.Add(new XmlApi.ServerEntry { Id = 2, Name = "Bergen", Code = "NO2", Active = true });
            XmlApi.ServiceResponse response = new XmlApi.ServiceResponse { Response = servers, Result = XmlApi.ResponseType.LicenseKeyExpired, LicenseDaysRemaining = 2.5 };

            // Serializes to XML and parses it back, so the checks cover the enum result, the
            // fractional days and the ServersResponse kept as the concrete type behind Response.
            XmlApi.ServiceResponse back = Serializer<XmlApi.ServiceResponse>.fromXML(Serializer<XmlApi.ServiceResponse>.toXML(response));

            Assert.Equal(XmlApi.ResponseType.LicenseKeyExpired, back.Result);
            Assert.Equal(2.5, back.LicenseDaysRemaining);
            List<XmlApi.ServerEntry> list = Assert.IsType<XmlApi.ServersResponse>(back.Response).Servers;
            Assert.Equal(2, list.Count);
            Assert.Equal("Oslo", list[0].Name);
            Assert.Equal("192.0.2.1", list[0].MainIp);
            Assert.True(list[0].Enabled);
            Assert.True(list[1].Active);
            Assert.Equal(2, list[1].Id);
        }
    }
}
