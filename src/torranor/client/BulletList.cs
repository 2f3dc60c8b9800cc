using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torranor.client
{
    /// <summary>
    /// Control that holds a list of text entries. AddEntry appends them in call order and keeps
    /// duplicates and empty strings as given.
    /// </summary>
    public class BulletList : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private List<Entry> _entries = new List<Entry>();

        public BulletList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null text is stored as null, replacing the empty-string default of Entry.Text.
        /// </summary>
        public void AddEntry(string text)
        {
            Entry entry = new Entry();
            entry.Text = text;
            _entries.Add(entry);
        }

        public class Entry
        {
            public string Text = string.Empty;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds components, so the null check is
            // needed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BulletList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "BulletList";
            this.Size = new System.Drawing.Size(315, 98);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
