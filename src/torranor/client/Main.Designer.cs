namespace torranor.client
{
    partial class Main
    {
        private System.ComponentModel.IContainer components = null;

        private IconTabs iconTabs;
        private System.Windows.Forms.Panel panelPages;
        private System.Windows.Forms.Panel panelNetwork;
        private System.Windows.Forms.ListView listViewProcesses;
        private System.Windows.Forms.ListView listViewConnections;
        private QuickChart quickChart;
        private System.Windows.Forms.Panel panelLog;
        private System.Windows.Forms.ListView listViewLog;
        private System.Windows.Forms.Label labelThreats;
        private System.Windows.Forms.Panel panelCleaner;
        private System.Windows.Forms.ListView listViewCleaner;
        private System.Windows.Forms.ImageList imageListCleaner;
        private System.Windows.Forms.Panel panelCleanerButtons;
        private System.Windows.Forms.Button buttonAnalyze;
        private System.Windows.Forms.Button buttonClean;
        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.Label labelExcludes;
        private System.Windows.Forms.TextBox textBoxExclude;
        private System.Windows.Forms.Button buttonAddExclude;
        private System.Windows.Forms.ListBox listBoxExcludes;
        private System.Windows.Forms.Button buttonRemoveExclude;
        private System.Windows.Forms.CheckBox checkBoxAutoStart;
        private System.Windows.Forms.Timer timerRefresh;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds a details column of the given width to a list view.
        /// </summary>
        private static void AddColumns(System.Windows.Forms.ListView list, params object[] columns)
        {
            for (int i = 0; i < columns.Length; i += 2)
            {
                list.Columns.Add((string)columns[i], (int)columns[i + 1]);
            }
        }

        private static System.Windows.Forms.ListView NewDetailsList()
        {
            System.Windows.Forms.ListView list = new System.Windows.Forms.ListView();
            list.View = System.Windows.Forms.View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            list.MultiSelect = false;
            return list;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.iconTabs = new IconTabs();
            this.panelPages = new System.Windows.Forms.Panel();
            this.panelNetwork = new System.Windows.Forms.Panel();
            this.listViewProcesses = NewDetailsList();
            this.listViewConnections = NewDetailsList();
            this.quickChart = new QuickChart();
            this.panelLog = new System.Windows.Forms.Panel();
            this.listViewLog = NewDetailsList();
            this.labelThreats = new System.Windows.Forms.Label();
            this.panelCleaner = new System.Windows.Forms.Panel();
            this.listViewCleaner = NewDetailsList();
            this.imageListCleaner = new System.Windows.Forms.ImageList(this.components);
            this.panelCleanerButtons = new System.Windows.Forms.Panel();
            this.buttonAnalyze = new System.Windows.Forms.Button();
            this.buttonClean = new System.Windows.Forms.Button();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.labelExcludes = new System.Windows.Forms.Label();
            this.textBoxExclude = new System.Windows.Forms.TextBox();
            this.buttonAddExclude = new System.Windows.Forms.Button();
            this.listBoxExcludes = new System.Windows.Forms.ListBox();
            this.buttonRemoveExclude = new System.Windows.Forms.Button();
            this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // iconTabs
            // 
            this.iconTabs.Dock = System.Windows.Forms.DockStyle.Left;
            this.iconTabs.ForeColor = System.Drawing.Color.White;
            this.iconTabs.Name = "iconTabs";
            this.iconTabs.Width = 110;
            // 
            // panelPages
            // 
            this.panelPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPages.Controls.Add(this.panelNetwork);
            this.panelPages.Controls.Add(this.panelLog);
            this.panelPages.Controls.Add(this.panelCleaner);
            this.panelPages.Controls.Add(this.panelSettings);
            this.panelNetwork.Dock = this.panelLog.Dock = this.panelCleaner.Dock = this.panelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // panelNetwork: processes on top, the selected process's connections, the chart below
            // 
            AddColumns(this.listViewProcesses, "Process", 160, "PID", 60, "User", 120, "Send", 90, "Receive", 90);
            this.listViewProcesses.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewProcesses.Height = 170;
            this.listViewProcesses.SelectedIndexChanged += new System.EventHandler(this.listViewProcesses_SelectedIndexChanged);
            AddColumns(this.listViewConnections, "Host", 150, "IP", 110, "Port", 50, "Sent", 75, "Received", 75, "Send rate", 75, "Receive rate", 80);
            this.listViewConnections.Dock = System.Windows.Forms.DockStyle.Fill;
            this.quickChart.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.quickChart.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.quickChart.ForeColor = System.Drawing.Color.White;
            this.quickChart.XTitle = "Send (green) / Receive (red)";
            this.panelNetwork.Controls.Add(this.listViewConnections);
            this.panelNetwork.Controls.Add(this.listViewProcesses);
            this.panelNetwork.Controls.Add(this.quickChart);
            // 
            // panelLog
            // 
            AddColumns(this.listViewLog, "Time", 130, "Severity", 60, "Type", 50, "Message", 400);
            this.listViewLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelThreats.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelThreats.Height = 30;
            this.labelThreats.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.panelLog.Controls.Add(this.listViewLog);
            this.panelLog.Controls.Add(this.labelThreats);
            // 
            // panelCleaner
            // 
            AddColumns(this.listViewCleaner, "Item", 200, "Found", 80, "Size", 90, "Deleted", 80, "State", 90);
            this.listViewCleaner.CheckBoxes = true;
            this.listViewCleaner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewCleaner.SmallImageList = this.imageListCleaner;
            this.buttonAnalyze.Text = "Analyze";
            this.buttonAnalyze.SetBounds(8, 8, 100, 30);
            this.buttonAnalyze.Click += new System.EventHandler(this.buttonAnalyze_Click);
            this.buttonClean.Text = "Clean";
            this.buttonClean.SetBounds(116, 8, 100, 30);
            this.buttonClean.Click += new System.EventHandler(this.buttonClean_Click);
            this.panelCleanerButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelCleanerButtons.Height = 46;
            this.panelCleanerButtons.Controls.Add(this.buttonAnalyze);
            this.panelCleanerButtons.Controls.Add(this.buttonClean);
            this.panelCleaner.Controls.Add(this.listViewCleaner);
            this.panelCleaner.Controls.Add(this.panelCleanerButtons);
            // 
            // panelSettings
            // 
            this.labelExcludes.Text = "Keep the cookies of these domains:";
            this.labelExcludes.SetBounds(12, 12, 300, 20);
            this.textBoxExclude.SetBounds(12, 36, 250, 22);
            this.buttonAddExclude.Text = "Add";
            this.buttonAddExclude.SetBounds(270, 34, 90, 26);
            this.buttonAddExclude.Click += new System.EventHandler(this.buttonAddExclude_Click);
            this.listBoxExcludes.SetBounds(12, 66, 250, 160);
            this.buttonRemoveExclude.Text = "Remove";
            this.buttonRemoveExclude.SetBounds(270, 66, 90, 26);
            this.buttonRemoveExclude.Click += new System.EventHandler(this.buttonRemoveExclude_Click);
            this.checkBoxAutoStart.Text = "Start TorraNor when I log in";
            this.checkBoxAutoStart.SetBounds(12, 244, 300, 24);
            this.panelSettings.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelExcludes, this.textBoxExclude, this.buttonAddExclude, this.listBoxExcludes, this.buttonRemoveExclude, this.checkBoxAutoStart });
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 1000;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 540);
            this.Controls.Add(this.panelPages);
            this.Controls.Add(this.iconTabs);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TorraNor";
            this.ResumeLayout(false);
        }
    }
}
