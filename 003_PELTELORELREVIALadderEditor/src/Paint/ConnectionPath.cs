using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Builds the paths of connection lines. Each call returns a new path that the caller owns and
    /// must dispose.
    /// </summary>
    internal static class ConnectionPath
    {
        /// <summary>
        /// Creates a horizontal line from x1 to x2 at height y.
        /// </summary>
        public static GraphicsPath Create(float x1, float x2, float y)
        {
            var path = new GraphicsPath();
            path.AddLine(x1, y, x2, y);
            return path;
        }

        /// <summary>
        /// Creates an orthogonal connection: horizontal from 'from' to the break at
        /// from.X + breakRatio * (to.X - from.X), vertical to the height of 'to', then horizontal
        /// to 'to'. Example: from (0,0) to (10,20) with ratio 0.5 breaks at x 5. A ratio of 0
        /// gives a vertical line first, which is how vertical lines such as power rails are made.
        /// </summary>
        public static GraphicsPath Create(PointF from, PointF to, float breakRatio)
        {
            float breakX = from.X + breakRatio * (to.X - from.X);
            var path = new GraphicsPath();
            path.AddLines(new[] { from, new PointF(breakX, from.Y), new PointF(breakX, to.Y), to });
            return path;
        }
    }
}
