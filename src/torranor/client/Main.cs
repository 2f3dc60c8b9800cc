/*
 * Connects the UpdateManager, Cleaner and ConfigManager to the controls that InitializeComponent
 * lays out. The constructor fills the tabs and the cleaner list and restores the saved selection
 * and settings. It then starts the update manager and the refresh timer, and each tick rebuilds
 * the process, connection and log lists and the chart. Checking a cleaner item or editing the
 * cookie excludes writes the whole matching ConfigManager table back at once. Analyze and Clean
 * group the checked processes by app and pass them to one shared Cleaner inside a Working dialog,
 * which polls the Cleaner for progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using torranor.client.BO;

namespace torranor.client
{
    /// <summary>
    /// The main window: network monitor, log, trace cleaner and settings pages, switched by the
    /// icon tabs on the left. Closing it only hides it; the program lives on in the tray.
    /// </summary>
    public partial class Main : Form
    {
        /// <summary>
        /// The ConfigManager table of the cookie domains that the cleaner keeps.
        /// </summary>
        public const string CookieExcludesTable = "cookie_excludes";
        /// <summary>
        /// The ConfigManager table of the cleaner items checked, by UniqueId.
        /// </summary>
        public const string CleanerSelectionTable = "cleaner_selection";
        const string AutoStartName = "TorraNor";

        /// <summary>
        /// Event's watcher thread passes this delegate to BeginInvoke each time another instance
        /// signals, so the handler runs on the UI thread; nothing in this class assigns it.
        /// </summary>
        public EventSignalledHandler eventSignalled;

        private UpdateManager _updateManager = new UpdateManager();
        private Cleaner _cleaner = new Cleaner();
        /// <summary>
        /// Every app and process from Cleaner.ListApps, kept so RunCleaner can group the checked
        /// items by the app that owns them.
        /// </summary>
        private List<Cleaner.App> _apps;
        private List<Panel> _pages;

        public Main()
        {
            InitializeComponent();

            // Same order as the AddTab calls below, because iconTabs_ItemSelected shows
            // _pages[SelectedIndex]: tab 2, Cleaner, shows panelCleaner.
            _pages = new List<Panel> { panelNetwork, panelLog, panelCleaner, panelSettings };
            iconTabs.AddTab("Network");
            iconTabs.AddTab("Log");
            iconTabs.AddTab("Cleaner");
            iconTabs.AddTab("Settings");
            iconTabs.ItemSelected += new IconTabs.ItemSelectedHandler(iconTabs_ItemSelected);
            iconTabs.SelectTab(0);

            quickChart.Alignment = QuickChart.ChartAlignment.Right;
            // Chart values pass true to FormatData, like the rate columns; the byte-total columns
            // of the connection list pass false.
            quickChart.OnFormat = delegate (double v) { return Misc.FormatData(v, true); };

            // Seven blank 16×16 images fill indices 0 to 6, so every ImageIndex up to 6, such as
            // the 6 of Misc_FlashLSO, refers to an existing image.
            for (int i = 0; i <= 6; i++)
            {
                imageListCleaner.Images.Add(new Bitmap(16, 16));
            }
            LoadCleaner();
            LoadSettings();

            // The timer's 1000 ms interval is set in InitializeComponent, so the lists and chart
            // are rebuilt once a second on the UI thread.
            _updateManager.Start();
            timerRefresh.Start();
        }

        public void evnt_EventSignalled()
        {
            Show();
            Activate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A modal window is only hidden by closing; a modeless one is hidden here instead of
            // being disposed, so the tray can show it again.
            if (e.CloseReason == CloseReason.UserClosing && !Modal)
            {
                // Only a user close becomes a hide; closes for Windows shutdown, the task manager
                // or Application.Exit carry another CloseReason and go through.
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        void iconTabs_ItemSelected(object sender, EventArgs e)
        {
            for (int i = 0; i < _pages.Count; i++)
            {
                _pages[i].Visible = (i == iconTabs.SelectedIndex);
            }
        }

        #region Network and log

        void timerRefresh_Tick(object sender, EventArgs e)
        {
            RefreshNetwork();
            RefreshLog();
        }

        void RefreshNetwork()
        {
            // The selection is remembered by Id before Items.Clear drops it, and it is matched by
            // Id rather than by object because the items are rebuilt on every tick; a process that
            // is gone leaves nothing selected.
            UpdateManager.EasyProcess selected = SelectedProcess();
            string selectedId = selected != null ? selected.Id : null;

            listViewProcesses.BeginUpdate();
            listViewProcesses.Items.Clear();
            foreach (UpdateManager.EasyProcess process in _updateManager.ListProcesses())
            {
                ListViewItem item = new ListViewItem(new string[] { process.Name, process.ProcId.ToString(), process.Username, Misc.FormatData(process.SendRate, true), Misc.FormatData(process.RecvRate, true) });
                item.Tag = process;
                listViewProcesses.Items.Add(item);
                item.Selected = (process.Id == selectedId);
            }
            listViewProcesses.EndUpdate();
            ShowConnections();

            List<UpdateManager.EasyDataTick> ticks = _updateManager.GetTickHistory();
            // Series 0 is the send rate and series 1 the receive rate, with one value per entry of
            // the tick history, in its order.
            quickChart.SetDataCount(2);
            quickChart.SetData(0, ticks.Select(t => t.DataSendRate).ToArray());
            quickChart.SetData(1, ticks.Select(t => t.DataRecvRate).ToArray());
            quickChart.Draw();
        }

        UpdateManager.EasyProcess SelectedProcess()
        {
            if (listViewProcesses.SelectedItems.Count == 0)
            {
                return null;
            }
            // MultiSelect is off, so the first selected item is the only one; its Tag is the
            // EasyProcess set in RefreshNetwork.
            return (UpdateManager.EasyProcess)listViewProcesses.SelectedItems[0].Tag;
        }

        void ShowConnections()
        {
            listViewConnections.BeginUpdate();
            listViewConnections.Items.Clear();
            UpdateManager.EasyProcess process = SelectedProcess();
            if (process != null)
            {
                foreach (UpdateManager.EasyConnection c in process.Connections)
                {
                    listViewConnections.Items.Add(new ListViewItem(new string[] { c.Host, c.IP, c.Port.ToString(), Misc.FormatData(c.DataSent, false), Misc.FormatData(c.DataRecv, false), Misc.FormatData(c.SendRate, true), Misc.FormatData(c.RecvRate, true) }));
                }
            }
            listViewConnections.EndUpdate();
        }

        void listViewProcesses_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowConnections();
        }

        void RefreshLog()
        {
            listViewLog.BeginUpdate();
            listViewLog.Items.Clear();
            foreach (UpdateManager.EasyLogEntry entry in _updateManager.ListLogEntries())
            {
                // The "g" format gives the short date and short time of the current culture.
                listViewLog.Items.Add(new ListViewItem(new string[] { entry.DateTime.ToString("g"), entry.Severity.ToString(), entry.TypeId.ToString(), entry.Message }));
            }
            listViewLog.EndUpdate();
            labelThreats.Text = "Threats today: " + _updateManager.getStat(UpdateManager.Stat.StatType.ThreatCount);
        }

        #endregion

        #region Cleaner

        void LoadCleaner()
        {
            // Only the keys of the saved table matter: a process is checked when its UniqueId is
            // present, and keys of processes no longer listed are ignored.
            ConfigManager.ConfigList selection = ConfigManager.Instance.GetTable(CleanerSelectionTable);
            _apps = Cleaner.ListApps();
            foreach (Cleaner.App app in _apps)
            {
                ListViewGroup group = new ListViewGroup(app.Name);
                listViewCleaner.Groups.Add(group);
                foreach (Cleaner.BaseAppProcess process in app.Processes)
                {
                    // Subitems 1 to 4 start empty so that RefreshCleanerItems can write Found,
                    // Size, Deleted and State by index.
                    ListViewItem item = new ListViewItem(new string[] { process.Name, "", "", "", "" }, process.ImageIndex, group);
                    item.Tag = process;
                    item.Checked = selection.ContainsKey(process.UniqueId);
                    listViewCleaner.Items.Add(item);
                }
            }
            RefreshCleanerItems();
            // Attached only after every item has its saved Checked state, so loading does not
            // rewrite the selection table.
            listViewCleaner.ItemChecked += new ItemCheckedEventHandler(listViewCleaner_ItemChecked);
        }

        void RefreshCleanerItems()
        {
            foreach (ListViewItem item in listViewCleaner.Items)
            {
                Cleaner.BaseAppProcess process = (Cleaner.BaseAppProcess)item.Tag;
                item.SubItems[1].Text = process.ObjectsFoundStr;
                item.SubItems[2].Text = process.DiskUsageStr;
                item.SubItems[3].Text = process.ObjectsDeletedStr;
                item.SubItems[4].Text = process.State.ToString();
            }
        }

        void listViewCleaner_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // ItemChecked fires after the change, so CheckedItems already holds the new state; the
            // whole table is rebuilt and replaced, not patched.
            ConfigManager.ConfigList selection = new ConfigManager.ConfigList();
            foreach (ListViewItem item in listViewCleaner.CheckedItems)
            {
                selection.Set(((Cleaner.BaseAppProcess)item.Tag).UniqueId, new ConfigManager.ConfigEntry(true));
            }
            ConfigManager.Instance.SetTable(CleanerSelectionTable, selection);
        }

        void buttonAnalyze_Click(object sender, EventArgs e)
        {
            RunCleaner(Cleaner.Mode.Analyze);
        }

        void buttonClean_Click(object sender, EventArgs e)
        {
            RunCleaner(Cleaner.Mode.Clean);
        }

        void RunCleaner(Cleaner.Mode mode)
        {
            // The checked processes, grouped by their app.
            List<Cleaner.App> apps = new List<Cleaner.App>();
            // For each app, a new App gets only its checked processes, and apps with none checked
            // are left out: an app with three processes and one checked yields an App holding just
            // that one. The new App must create its own Processes list for Add to work. The
            // processes are the same objects as the item Tags, so RefreshCleanerItems later reads
            // their results.
            foreach (Cleaner.App app in _apps)
            {
                Cleaner.App selected = new Cleaner.App { Name = app.Name };
                foreach (ListViewItem item in listViewCleaner.CheckedItems)
                {
                    if (app.Processes.Contains((Cleaner.BaseAppProcess)item.Tag))
                    {
                        selected.Processes.Add((Cleaner.BaseAppProcess)item.Tag);
                    }
                }
                if (selected.Processes.Count > 0)
                {
                    apps.Add(selected);
                }
            }
            if (apps.Count == 0)
            {
                MessageBox.Show(this, "Check at least one item first.", "TorraNor");
                return;
            }

            List<Cleaner.CookieExclude> excludes = new List<Cleaner.CookieExclude>();
            // The excludes are read from the config on every run, so a domain added on the
            // Settings page applies without a restart.
            foreach (string domain in ConfigManager.Instance.GetTable(CookieExcludesTable).Keys)
            {
                excludes.Add(new Cleaner.CookieExclude { Domain = domain });
            }
            _cleaner.SetExcludes(excludes);

            Dialogs.Working working = new Dialogs.Working();
            working.Run(delegate (Dialogs.Working w)
            {
                w.FormTitle = (mode == Cleaner.Mode.Clean) ? "Cleaning" : "Analyzing";
                // Run returns while the cleaner is still working; the loop below polls IsRunning
                // every 100 ms.
                _cleaner.Run(apps, mode);
                while (_cleaner.IsRunning)
                {
                    // The Cancelled check passes the dialog's cancel to the cleaner only once.
                    if (w.Cancel && !_cleaner.Cancelled)
                    {
                        _cleaner.Cancel();
                    }
                    // When no process is Running, the label keeps the last name shown.
                    Cleaner.BaseAppProcess running = apps.SelectMany(a => a.Processes).FirstOrDefault(p => p.State == Cleaner.BaseAppProcess.RunState.Running);
                    if (running != null)
                    {
                        w.Label = running.Name;
                    }
                    // The cast truncates, so 99.7 percent shows as 99; the assignment after the
                    // loop sets the final value once IsRunning is false.
                    w.Progress = (int)_cleaner.PercentComplete;
                    Thread.Sleep(100);
                }
                w.Progress = (int)_cleaner.PercentComplete;
            }, RefreshCleanerItems);
        }

        #endregion

        #region Settings

        void LoadSettings()
        {
            foreach (string domain in ConfigManager.Instance.GetTable(CookieExcludesTable).Keys)
            {
                listBoxExcludes.Items.Add(domain);
            }
            // The box shows the real autostart entry rather than a saved setting, and its handler
            // is attached afterwards so that this assignment does not call SetAutoStart.
            checkBoxAutoStart.Checked = Misc.IsAutoStartEnabled(AutoStartName, Application.ExecutablePath);
            checkBoxAutoStart.CheckedChanged += new EventHandler(checkBoxAutoStart_CheckedChanged);
        }

        void SaveExcludes()
        {
            ConfigManager.ConfigList excludes = new ConfigManager.ConfigList();
            foreach (string domain in listBoxExcludes.Items)
            {
                // Key and value are both the domain; the readers here use only the keys.
                excludes.Set(domain, new ConfigManager.ConfigEntry(domain));
            }
            ConfigManager.Instance.SetTable(CookieExcludesTable, excludes);
        }

        void buttonAddExclude_Click(object sender, EventArgs e)
        {
            // Surrounding spaces are trimmed; the duplicate check is an exact, case-sensitive
            // string match, so "Example.com" and "example.com" would both be kept.
            string domain = textBoxExclude.Text.Trim();
            if (domain.Length == 0)
            {
                MessageBox.Show(this, "Enter a domain whose cookies are to be kept.", "TorraNor");
                return;
            }
            if (!listBoxExcludes.Items.Contains(domain))
            {
                listBoxExcludes.Items.Add(domain);
                SaveExcludes();
            }
            textBoxExclude.Clear();
        }

        void buttonRemoveExclude_Click(object sender, EventArgs e)
        {
            if (listBoxExcludes.SelectedItem != null)
            {
                listBoxExcludes.Items.Remove(listBoxExcludes.SelectedItem);
                SaveExcludes();
            }
        }

        void checkBoxAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxAutoStart.Checked)
            {
                // Unchecking removes the entry only when one exists for this name and executable
                // path.
                Misc.SetAutoStart(AutoStartName, Application.ExecutablePath);
            }
            else if (Misc.IsAutoStartEnabled(AutoStartName, Application.ExecutablePath))
            {
                Misc.UnSetAutoStart(AutoStartName);
            }
        }

        #endregion
    }
}
