/*
 * Builds rounded-rectangle outlines for GDI+ drawing, with a fixed corner radius of 10.
 */
using System.Drawing.Drawing2D;

namespace torranor.client.RoundedRectangles
{
    public static class RoundedRectangle
    {
        const int Radius = 10;

        /// <summary>
        /// A closed path around the rectangle with its four corners rounded.
        /// </summary>
        public static GraphicsPath Create(int x, int y, int width, int height)
        {
            // Arcs sit in 20×20 boxes; for (0,0,100,50) the boxes are at (0,0), (80,0), (80,30)
            // and (0,30), clockwise from top-left, and CloseFigure adds the left edge.
            int d = Radius * 2;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
