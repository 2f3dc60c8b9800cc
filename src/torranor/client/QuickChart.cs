/*
 * Draws one or more numeric series as rounded line graphs inside a framed plot, with the visible
 * minimum and maximum printed on the left and optional axis titles. Callers size the series list
 * with SetDataCount, fill it with SetData and call Draw. Each paint measures the min and max
 * labels to widen the left margin, frames the plot from that margin, adds dashed grid lines and
 * draws every series against the visible maximum, points 10 px apart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace torranor.client
{
    /// <summary>
    /// This is a very primitive charting control
    /// </summary>
    public partial class QuickChart : UserControl
    {
        /// <summary>
        /// Horizontal distance in pixels between consecutive data points. GetMinMax also divides
        /// the width by it to decide how many points are visible.
        /// </summary>
        protected const int XSpacing = 10;
        
        /// <summary>
        /// Left puts element 0 at the plot's left edge and later elements to its right; Right puts
        /// element 0 at the right edge and later elements to its left.
        /// </summary>
        public enum ChartAlignment
        {
            Left,
            Right
        }

        private ChartAlignment _alignment;
        protected List<double[]> _data = new List<double[]>();
        private string _xTitle = string.Empty;
        private string _yTitle = string.Empty;
        /// <summary>
        /// One colour per series, in the order of the data sets; a fourth series starts them over.
        /// </summary>
        private Color[] Colours = new[] { Color.Green, Color.OrangeRed, Color.Yellow };


        public delegate string FormatHandler(double value);
        /// <summary>
        /// When set, formats the min and max labels in place of FormatDouble's default rules.
        /// </summary>
        public FormatHandler OnFormat;

        public QuickChart()
        {
            InitializeComponent();
            
            SetStyle(ControlStyles.UserPaint |
                           ControlStyles.AllPaintingInWmPaint |
                           ControlStyles.OptimizedDoubleBuffer,
                           true);
        }

        /// <summary>
        /// Allocates spaces for data
        /// </summary>
        /// <param name="count">number of data sets</param>
        public void SetDataCount(int count)
        {
            // Replaces the whole list, dropping earlier series; each slot starts as an empty
            // array, which draws nothing.
            _data = new List<double[]>();
            while (_data.Count < count)
                _data.Add(new double[0]);
        }

        /// <summary>
        /// Assigns a series to the data sets
        /// </summary>
        /// <param name="index">data set</param>
        /// <param name="data">data</param>
        public void SetData(int index, double[] data)
        {
            if(_data.Count<=index || index<0)
                throw new Exception("invalid index");

            // Stores the caller's array itself and does not repaint; call Draw afterwards.
            _data[index] = data;
        }

        /// <summary>
        /// Redraws the chart
        /// </summary>
        public void Draw()
        {
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int leftMargin = 30;

            // Order matters: DrawTextElements may enlarge leftMargin from 30 px to fit the widest
            // label, and DrawAxis starts the plot at that margin.
            DrawTextElements(e,ref leftMargin);
            DrawAxis(e,ref leftMargin);

            base.OnPaint(e);
        }

        /// <summary>
        /// Adds the axis graphics for the chart
        /// </summary>
        protected void DrawAxis(PaintEventArgs e, ref int leftMargin)
        {
            // For a 329×135 control and a 30 px margin, the copy shrunk by 2 px is (2, 2, 325,
            // 131); it then becomes X 30, width 295, Y 5, height 106, spanning x 30–325 and y
            // 5–111.
            var chartRect = Rectangle.Inflate(ClientRectangle, 0, 0);
            chartRect.Inflate(-2, -2);
            chartRect.X = leftMargin;
            chartRect.Width-= leftMargin;

            int bottomMargin = 20; // mindful of more space for x Axis titles
            chartRect.Y = 5; // mindful of more space for x Axis titles
            chartRect.Height -= (bottomMargin + 5);

            e.Graphics.DrawRectangle(Pens.White, chartRect);
            DrawGridLines(e, chartRect,3);
            DrawData(e, chartRect);
        }

        /// <summary>
        /// Reads only points that can be on screen: at 329 px wide, Width / XSpacing is 32, so
        /// indexes 0 to 32 of each series. With no values, both results are 0.
        /// </summary>
        private void GetMinMax(out double min, out double max)
        {
            double? _min = null, _max = null;

            var maxCount = ClientRectangle.Width / XSpacing;

            foreach (var d in _data)
                for (var i = 0; i < d.Length && i <= maxCount; i++)
                {
                    var value = d[i];
                    if (_max == null || value > _max)
                        _max = value;
                    if (_min == null || value < _min)
                        _min = value;
                }

            min = _min!=null ? (double)_min : 0;
            max = _max!=null ? (double)_max : 0;
        }

        /// <summary>
        /// Adds the text elements to the chart
        /// </summary>
        private void DrawTextElements(PaintEventArgs e, ref int leftMargin)
        {
            using (SolidBrush textBrush = new SolidBrush(ForeColor))
            {
                double min, max;
                GetMinMax(out  min, out max);
                var minContent = FormatDouble(min);
                var maxContent = FormatDouble(max);


                Rectangle titleRectangleX = Rectangle.Inflate(ClientRectangle, 0, -5);
                Rectangle titleRectangleY = Rectangle.Inflate(ClientRectangle, 0, -5);

                var maxSize = e.Graphics.MeasureString(maxContent, Font);
                var minSize = e.Graphics.MeasureString(minContent, Font);
                // The margin becomes the larger of its current value and each label's width plus
                // XSpacing, so a 42 px label gives 52.
                leftMargin = Math.Max(leftMargin, (int)Math.Ceiling(maxSize.Width) + XSpacing);
                leftMargin = Math.Max(leftMargin, (int)Math.Ceiling(minSize.Width) + XSpacing);

                // This left column runs from 5 px below the top to 25 px above the bottom; the max
                // label sits top-centre, the min label bottom-centre and the y title vertically in
                // the middle.
                titleRectangleY.Width = leftMargin;
                titleRectangleY.Height -= 20; // bottom margin

                // max string
                StringFormat sfMax = new StringFormat(StringFormatFlags.NoClip);
                sfMax.LineAlignment = StringAlignment.Near;
                sfMax.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(maxContent, Font, textBrush, titleRectangleY, sfMax);
                sfMax.Dispose();

                // min string
                StringFormat sfMin = new StringFormat(StringFormatFlags.NoClip);
                sfMin.LineAlignment = StringAlignment.Far;
                sfMin.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(minContent, Font, textBrush, titleRectangleY, sfMin);
                sfMin.Dispose();

                // x axis
                StringFormat sfX = new StringFormat(StringFormatFlags.NoClip);
                sfX.LineAlignment = StringAlignment.Far;
                sfX.Alignment = StringAlignment.Center;
                // Uses the full-width rectangle, so the x title centres under the whole control,
                // not under the plot.
                e.Graphics.DrawString(_xTitle, Font, textBrush, titleRectangleX, sfX);
                sfX.Dispose();

                // y axis
                StringFormat sfY = new StringFormat(StringFormatFlags.NoClip);
                sfY.LineAlignment = StringAlignment.Center;
                sfY.Alignment = StringAlignment.Center;
                sfY.FormatFlags = StringFormatFlags.DirectionVertical; // Vertical text
                e.Graphics.DrawString(_yTitle, Font, textBrush, titleRectangleY, sfY);
                sfY.Dispose();
            }
        }

        private string FormatDouble(double val)
        {
            if (OnFormat != null)
                return OnFormat(val);


            // Without OnFormat, values of 100 or more use default formatting and smaller ones two
            // decimals: 150.5 prints "150.5", 3.14159 prints "3.14".
            if (val >= 100)
                return $"{val}";

            return $"{val:0.00}";
        }

        /// <summary>
        /// Adds the grid lines 
        /// </summary>
        private void DrawGridLines(PaintEventArgs e, Rectangle chartRect, int count)
        {
            // count lines divide the plot into count + 1 bands. With 3 lines on a 106 px plot
            // starting at y 5, spacing 26.5 is truncated to 26 before multiplying, giving lines at
            // 31, 57 and 83.
            ++count;
            double gridSpacing = chartRect.Height / (double)count;

            for (int i=1; i < count; i++ )
            {
                Point left = new Point(chartRect.Left, chartRect.Y + i * (int)gridSpacing);
                Point right = new Point(chartRect.Right, chartRect.Y + i * (int)gridSpacing);

                using (Pen pen = new Pen(Color.Gray, 1.0f))
                {
                    pen.DashStyle = DashStyle.Dash;
                    e.Graphics.DrawLine(pen, left, right);
                }
            }

        }

        private void DrawData(PaintEventArgs e, Rectangle chartRect)
        {
            double min, max;
            GetMinMax(out min, out max);

            // series are indexed to the data set for colours
            var seriesIndex = 0;
            foreach (var series in _data)
            {
                DrawSeries(seriesIndex++, e, series, chartRect, min, max);
            }
        }

        /// <summary>
        /// Moves endPoint along the line from startPoint by pixelCount; a negative value pulls it
        /// back toward startPoint. Vertical and horizontal lines just shift one coordinate;
        /// otherwise both differences scale by (length + pixelCount) / length, so start (0,0), end
        /// (3,4) and -1 give ratio 0.8 and end (2.4, 3.2). Coincident points stay unchanged.
        /// </summary>
        public void LengthenLine(PointF startPoint, ref PointF endPoint, float pixelCount)
        {
            if (startPoint.Equals(endPoint))
                return;

            double xDiff = endPoint.X - startPoint.X;
            double yDiff = endPoint.Y - startPoint.Y;

            // handle trivial cases of lines on an axis
            if (xDiff == 0)
            {
                if (endPoint.Y < startPoint.Y)
                    endPoint.Y -= pixelCount;
                else
                    endPoint.Y += pixelCount;

                return;
            }

            if (yDiff == 0)
            {
                if (endPoint.X < startPoint.X)
                    endPoint.X -= pixelCount;
                else
                    endPoint.X += pixelCount;

                return;
            }

            // calculate length increase
            double length = Math.Sqrt((xDiff * xDiff) + (yDiff * yDiff));
            double ratio = (length + pixelCount) / length;
            xDiff *= ratio;
            yDiff *= ratio;

            // set new end point coordinates
            endPoint.X = startPoint.X + Convert.ToSingle(xDiff);
            endPoint.Y = startPoint.Y + Convert.ToSingle(yDiff);
        }

        /// <summary>
        /// Builds an open path through the points with each interior corner replaced by a curve. A
        /// segment end that leads into another segment is pulled back by cornerRadius, the next
        /// segment's start is moved forward by the same amount, and a Bezier joins them with
        /// control points cornerRadius/2 from the corner along each segment. Fewer than two points
        /// give an empty path.
        /// </summary>
        protected GraphicsPath GetRoundedLine(PointF[] points, float cornerRadius)
        {
            GraphicsPath path = new GraphicsPath();

            // end point of the previous segment
            PointF p0 = PointF.Empty;
            for (int i = 1; i < points.Length; i++)
            {
                PointF p1 = points[i - 1];
                PointF p2 = points[i];

                // no bezier on very first point
                if (i > 1)
                {
                    // initialize modified points as starting points
                    PointF p1Mod = p1;

                    // lengthen the line so we meet past the corner
                    LengthenLine(p2, ref p1Mod, -cornerRadius);

                    // determine 1/2 bezier control points
                    PointF bc1 = p1;
                    PointF bc2 = p1;
                    LengthenLine(p0, ref bc1, -cornerRadius / 2);
                    LengthenLine(p1Mod, ref bc2, -cornerRadius / 2);

                    // add bezier and line
                    path.AddBezier(p0, bc1, bc2, p1Mod);

                    // the next line starts where the bezier ends
                    p1 = p1Mod;
                }

                // for all but last point, lengthen the point to reverse meet at bezier
                if (i + 1 < points.Length)
                    LengthenLine(p1, ref p2, -cornerRadius);

                // add line
                path.AddLine(p1, p2);

                // update p0
                p0 = p2;
            }
            return path;
        }

       

        private void DrawSeries(int dataIndex, PaintEventArgs e, double[] data, Rectangle chartRect, double min, double max)
        {
            // The anti-alias mode stays set on the shared Graphics for the rest of this paint.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // chartRect is a copy, so shrinking it by 5 px insets the line from the frame without
            // touching the caller's rectangle.
            chartRect.Inflate(-5, -5);
            var acceptablePoints = new List<PointF>();
            for(var i=0;i<data.Length;i++)
            {
                var dataPoint = data[i];

                // Heights scale against max only, and zero or negative values sit on the bottom
                // edge: in a 96 px high area, 50 with max 100 is 48 px high, 48 px below the top.
                double fraction = dataPoint > 0 ? dataPoint / max : 0;
                double pointHeight = (chartRect.Height * fraction);
                var pointPosition = chartRect.Height - (int)pointHeight;

                int xPosition = 0;
                switch (_alignment)
                {
                    case ChartAlignment.Left:
                        xPosition = i * XSpacing;
                        break;

                    case ChartAlignment.Right:
                        xPosition = i * XSpacing;
                        xPosition = chartRect.Width - xPosition;
                        break;
                }

                // Keeps only points inside the plot: with a 285 px wide area, both alignments keep
                // indexes up to 28 and drop 29 onward.
                if (chartRect.Left + xPosition <= chartRect.Right && xPosition >= 0)
                    acceptablePoints.Add(new PointF(chartRect.Left + xPosition, chartRect.Top + pointPosition));
            }

            // Colours cycle by series number, so series 3 reuses green.
            using (Pen highlight = new Pen(Colours[dataIndex % Colours.Length],2))
            using (var path = GetRoundedLine(acceptablePoints.ToArray(), 5.0f))
            {
                e.Graphics.DrawPath(highlight, path);
            }
        }

        /// <summary>
        /// Setting XTitle, YTitle or Alignment does not repaint; the change shows on the next Draw
        /// or paint.
        /// </summary>
        public string XTitle
        {
            get
            {
                return _xTitle;
            }
            set
            {
                _xTitle = value;
            }
        }

        public string YTitle
        {
            get
            {
                return _yTitle;
            }
            set
            {
                _yTitle = value;
            }
        }

        public ChartAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
    }
}
