/*
 * Entry point for a single-instance tray application. An Event object decides whether another
 * instance is running: if it is, the new process signals it and exits. Otherwise the program
 * creates the database, builds the Main form, routes the event to the form's evnt_EventSignalled
 * handler and adds a tray icon. It then shows the form modally and keeps a message loop alive with
 * Application.Run, so the app lives on in the tray after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace torranor.client
{
    static class Program
    {
        static Main _mainForm = null;
        static NotifyIcon _icon = null;
        static bool _shown = false;
        static ContextMenu _notifyMenu = null;
        static Event evnt = null;
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            evnt = new Event();

            if (evnt.EventAlreadyExists())
            {
                evnt.SignalEvent();
                return;
            }

            ConfigManager.Instance.CreateDb();
            _mainForm = new Main();
            // Reading Handle forces the window handle to be created before the event is linked to
            // the form with SetObject.
            IntPtr hWnd = _mainForm.Handle;
            _mainForm.eventSignalled = new EventSignalledHandler(_mainForm.evnt_EventSignalled);
            evnt.SetObject(_mainForm);
            SetupNotifyIcon();

            // ShowDialog blocks until the form closes; only then is _shown set, which changes how
            // the tray click behaves.
            _mainForm.ShowDialog();
            _shown = true;

            // Runs with no main form, so closing windows does not end the process; the tray menu's
            // Environment.Exit does.
            Application.Run();
        }
        /// <summary>
        /// While the first modal dialog is open, _shown is false and the form is visible, so a
        /// click only sets _shown. Later clicks reopen the form modelessly with Show and bring it
        /// forward.
        /// </summary>
        static void _icon_Click(object sender, EventArgs e)
        {
             if (!_shown)
             {
                 if (!_mainForm.Visible)
                 {
                     _mainForm.ShowDialog();
                 }
                 _shown = true;
             }
             else
             {           
                _mainForm.Show();
                _mainForm.Activate();
             }
        }


        static void SetupNotifyIcon()
        {

            _icon = new NotifyIcon();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            _icon.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            _icon.Visible = true;
            _icon.Text = "TorraNor";
            _icon.Click += new EventHandler(_icon_Click);

            List<MenuItem> menu = new List<MenuItem>();
            menu.Add(new MenuItem("Exit TorraNor"));

            // The item just added is the last one, so the exit handler goes on Exit TorraNor.
            menu[menu.Count - 1].Click += new EventHandler(Main_Click_OnExit);
            _notifyMenu = new ContextMenu(menu.ToArray());
            _icon.ContextMenu = _notifyMenu;
        }

        static void Main_Click_OnExit(object sender, EventArgs e)
        {

            // The icon is hidden before Environment.Exit ends the process with code 0, so it does
            // not stay behind in the tray.
            _icon.Visible = false;
            Environment.Exit(0);

        }

        internal class NativeMethods
        {
            /// <summary>
            /// Registered once, when the type is initialised; RegisterWindowMessage gives the same
            /// id for the same string in every process.
            /// </summary>
            public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");
            /// <summary>
            /// 0xffff is the Win32 HWND_BROADCAST value, which addresses all top-level windows.
            /// </summary>
            public const int HWND_BROADCAST = 0xffff;

            [DllImport("user32")]
            public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
            [DllImport("user32")]
            public static extern int RegisterWindowMessage(string message);
        }

    }
}
