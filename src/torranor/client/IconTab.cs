/*
 * Draws one clickable entry of an IconTabs strip: a caption near the bottom, an optional picture
 * above it, and a rounded outline that follows the hover and selection flags. Mouse enter and
 * leave toggle MouseHovering and repaint at once. A click passes this tab's index to the owning
 * IconTabs, which clears every tab and sets Selected on this one.
 */
using torranor.client.RoundedRectangles;
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace torranor.client
{
    public class IconTab : UserControl
    {
        public enum IconState
        {
            None,
            Hover,
            Selected
        }

        protected string _text;
        protected IconTabs _parent;
        protected int _index;
        protected Bitmap _image;

      
        public bool Selected { get => _selected; set => _selected = value; }

        public bool MouseHovering { get => _mouseHovering; set => _mouseHovering = value; }

        private bool _mouseHovering = false;
        private bool _selected = false;

        /// <summary>
        /// index is the tab's position in the parent's list and is sent back on click; a given
        /// stream is decoded into _image and then closed.
        /// </summary>
        public IconTab(int index, IconTabs parent, string text, Stream img = null)
        {
            _parent = parent;
            _text = text;
            _index = index;
            if (img != null)
            {
                _image = new Bitmap(img);
                img.Close();
            }

            // The control paints itself with double buffering, so the Refresh calls on hover
            // repaint without flicker.
            SetStyle(ControlStyles.UserPaint |
                           ControlStyles.AllPaintingInWmPaint |
                           ControlStyles.OptimizedDoubleBuffer,
                           true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            MouseHovering = true;
            this.Refresh();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            _parent.SelectTab(_index);
            base.OnMouseClick(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            MouseHovering = false;
            this.Refresh();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GraphicsPath path = RoundedRectangle.Create(5, 5, ClientRectangle.Width + 10, ClientRectangle.Height - 10);
            int offset = 0;
            // Selected fills and outlines the path, hover alone only outlines it, and otherwise no
            // shape is drawn behind the text.
            if (Selected)
            {
                using (SolidBrush backbrush = new SolidBrush(Color.FromArgb(81, 81, 81)))
                    e.Graphics.FillPath(backbrush, path);
                e.Graphics.DrawPath(Pens.Gray, path);

            }
            else
            {
                if (MouseHovering)
                {
                    e.Graphics.DrawPath(Pens.Gray, path);
                }
            }

            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            sf.LineAlignment = StringAlignment.Far;
            sf.Alignment = StringAlignment.Center;
            var titleRectangle = ClientRectangle;
            // The text rectangle loses 10 px top and bottom, and Far line alignment sets the
            // caption on its lower edge, 10 px above the control's bottom.
            titleRectangle.Inflate(0, -10);
            titleRectangle.X += offset;
            titleRectangle.Y += offset;

            using (SolidBrush textBrush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(_text, Font, textBrush, titleRectangle, sf);
            sf.Dispose();
            path.Dispose();

            if (_image != null)
            {
                // Centring uses the bitmap's own size and the text rectangle's width and height,
                // plus 3 px down, but the image is drawn at 48×48: a 32×32 image in a 114×80 tab
                // lands at (41, 17).
                double imageX = titleRectangle.Width / 2.0;
                imageX = imageX - (_image.Width / 2.0);

                double imageY = titleRectangle.Height / 2.0;
                imageY = imageY - (_image.Height / 2.0) + 3;

                imageX += offset;
                imageY += offset;

                e.Graphics.DrawImage(_image, (int)imageX, (int)imageY, 48, 48);
            }

            base.OnPaint(e);
        }
    }
}
