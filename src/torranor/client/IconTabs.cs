/*
 * Hosts a vertical strip of IconTab controls and tracks which one is selected. AddTab appends a
 * tab whose index is its list position, and CheckResize stacks all tabs top to bottom at full
 * width. A tab click calls SelectTab, which validates the index, marks that tab alone, stores
 * SelectedIndex and raises ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torranor.client
{
    public partial class IconTabs : UserControl
    {
        public delegate void ItemSelectedHandler(Object sender, EventArgs e);

        public event ItemSelectedHandler ItemSelected;

        List<IconTab> _tabs = new List<IconTab>();
        private int _selectedIndex;
        private int _itemHeight = 80;


        /// <summary>
        /// Setting this directly only stores the number; no tab's Selected flag changes and no
        /// event is raised.
        /// </summary>
        public int SelectedIndex { get => _selectedIndex; set => _selectedIndex = value; }

        public IconTabs()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer,
                          true);
        }

        /// <summary>
        /// Existing tabs keep their old height until the next CheckResize, which AddTab and
        /// OnResize call.
        /// </summary>
        public int ItemHeight { get => _itemHeight; set => _itemHeight = value; }

        public void ClearSelected()
        {
            foreach (var tab in _tabs)
            {
                tab.Selected = false;
                tab.Refresh();
            }
        }
        public void AddTab(string text, System.IO.Stream img = null) 
        {
            
            var tab = new IconTab(_tabs.Count, this,text,img);
            _tabs.Add(tab);

            this.Controls.Add(tab);
            CheckResize();
        }

        protected override void OnResize(EventArgs e)
        {
            CheckResize();
            base.OnResize(e);
        }

        /// <summary>
        /// With ItemHeight 80, three tabs get Top 0, 80 and 160, each as wide as the client area.
        /// </summary>
        public void CheckResize()
        {
            int i = 0;
            foreach(var tab in _tabs)
            {
                tab.Left = 0;
                tab.Width = ClientRectangle.Width;
                tab.Height = ItemHeight;
                tab.Top = i * ItemHeight;
                i++;
            }
        }

        /// <summary>
        /// No bounds check here; SelectTab does that first. Clearing all tabs before marking one
        /// keeps at most one selected.
        /// </summary>
        protected void _SelectTab(int index)
        {
            ClearSelected();
            _tabs[index].Selected = true;
            SelectedIndex = index;
            this.Refresh();
            ItemSelected(this, null);
        }

        public void SelectTab(int index)
        {
            if (_tabs.Count <= index || index < 0)
                throw new Exception("Invalid index");

            _SelectTab(index);
        }
    }
}
