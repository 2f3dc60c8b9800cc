/*
 * A modal progress dialog that runs a delegate on a worker thread and polls its state from the UI
 * thread. Run starts a 100 ms timer and the worker, then blocks in ShowDialog. The worker reports
 * through Step, Label, FormTitle and Progress and reads Cancel, each guarded by one shared lock.
 * Each tick copies those values to the labels and progress bar; once the worker has stopped, it
 * closes the dialog and calls the completion delegate.
 */
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace torranor.client.Dialogs
{
	public class Working : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        private WorkingThread _thread;
        private CompleteDelegate _onComplete;
        private object _lock = new object();
        private string _title = string.Empty;
        private string _label = string.Empty;
        /// <summary>
        /// Both start at -1: the tick uses Steps when it is set, else Progress when that is set,
        /// else a looping bar.
        /// </summary>
        private int _progress = -1;
        private int _steps = -1;
        private bool _cancel;
        private int _step;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelLine1;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button buttonCancel;

        public delegate void CompleteDelegate();
        public delegate void RunDelegate(Working parent);

        public Working()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Steps takes no lock, so set it before Run starts the worker.
        /// </summary>
        public int Steps { get { return _steps; } set { _steps = value; } }
        public int Step { 
            get 
            { 
                int val;
                lock (_lock)
                {
                    val = _step;
                }
                return val;
            } 
            set 
            { 
                lock (_lock)
                {
                    _step = value;
                }
            } 
        }

        public bool Cancel 
        { 
            get 
            {
                bool val;
                lock (_lock)
                {
                    val = _cancel;
                }
                return val;
            } 
            set 
            {
                lock (_lock)
                {
                    _cancel = value;
                }
            } 
        }

        public string FormTitle 
        { 
            get 
            {
                string val;
                lock (_lock)
                {
                    val = _title;
                }
                return val;
            } 
            set 
            {
                lock (_lock)
                {
                    _title = value;
                }
            } 
        }

        public string Label
        {
            get
            {
                string val;
                lock (_lock)
                {
                    val = _label;
                }
                return val;
            }
            set
            {
                lock (_lock)
                {
                    _label = value;
                }
            }
        }

        public int Progress 
        { 
            get 
            {
                int val;
                lock (_lock)
                {
                    val = _progress;
                }
                return val;
            } 
            set 
            {
                lock (_lock)
                {
                    _progress = value;
                }
            } 
        }


        public void IncStep(string label)
        {
            // Step++ is a locked read followed by a locked write, not one atomic step, so only one
            // thread should call IncStep.
            Step++;
            Label = label;
        }

        public void Run(RunDelegate d, CompleteDelegate onComplete)
        {
            _timer.Interval = 100;
            // Each call adds another handler, so a second Run on the same form would handle every
            // tick twice.
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();

            _onComplete = onComplete;

            _thread = new WorkingThread(this, d);
            _thread.Start();
            buttonCancel.Enabled = true;

            // Blocks here until the tick closes the form after the worker ends.
            ShowDialog();
        }

        public class WorkingThread : ThreadBase
        {
            private RunDelegate _run;
            private Working _working;

            public WorkingThread(Working working, RunDelegate run)
            {
                _run = run;
                _working = working;
            }

            protected override bool OnStartup()
            {
                if (_run != null)
                {
                    // Runs on the worker thread, so the delegate must not touch controls; it talks
                    // to the dialog through the locked properties.
                    _run(_working);
                }
                return false;
            }
        }
       



        /// <summary>
        /// Asks the run's delegate to stop; it reads Cancel.
        /// </summary>
        void buttonCancel_Click(object sender, EventArgs e)
        {
            Cancel = true;
            // Disabled so the request is made once; the worker decides when to stop, and the
            // dialog stays open until it does.
            buttonCancel.Enabled = false;
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            labelTitle.Text = FormTitle;
            labelLine1.Text = Label;
            Text = FormTitle;

            if (Steps != -1)
            {
                // Step is read once, so the worker cannot advance it between the check and the sum.
                int step = Step;
                if (step >= Steps)
                {
                    progressBar.Value = 100;
                }
                else
                {
                    // Counts the step in progress as done: with Steps 4, step 0 shows 25 and step
                    // 3 shows 100.
                    progressBar.Value = (int)(((double)step+1) / Steps * 100);
                }
            }
            else if (Progress == -1)
            {
                // With neither a step count nor a progress value, the bar gains 10 per tick and
                // wraps, about one sweep per second.
                progressBar.Increment(10);
                if (progressBar.Value >= 100)
                {
                    progressBar.Value = 0;
                }
            }
            else
            {
                // Progress goes straight to the bar, so it must lie between 0 and 100 or the Value
                // setter throws.
                progressBar.Value = Progress;
            }


            // Checked after the bar update, so the final values are shown before closing; the
            // completion delegate runs after Close, on the UI thread.
            if (!_thread.IsRunning)
            {
                _timer.Stop();
                DialogResult = DialogResult.OK;
                Close();

                if (_onComplete != null)
                {
                    _onComplete();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelLine1 = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLine1
            // 
            this.labelLine1.AutoSize = true;
            this.labelLine1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLine1.Location = new System.Drawing.Point(14, 52);
            this.labelLine1.Name = "labelLine1";
            this.labelLine1.Size = new System.Drawing.Size(34, 15);
            this.labelLine1.TabIndex = 19;
            this.labelLine1.Text = "line1";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(13, 13);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(39, 20);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "title";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(93)))), ((int)(((byte)(93)))));
            this.panel2.Controls.Add(this.labelTitle);
            this.panel2.Location = new System.Drawing.Point(-1, -2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(426, 43);
            this.panel2.TabIndex = 18;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Location = new System.Drawing.Point(-1, 121);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(426, 53);
            this.panel1.TabIndex = 17;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(16, 75);
            this.progressBar.MarqueeAnimationSpeed = 10;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(393, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 20;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Enabled = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.Location = new System.Drawing.Point(310, 9);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 35);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // Working
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.ClientSize = new System.Drawing.Size(424, 171);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelLine1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Working";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Working";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
