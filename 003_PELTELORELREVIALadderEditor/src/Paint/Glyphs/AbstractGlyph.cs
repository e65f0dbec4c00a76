/*
 * Base class for vector glyphs. Each subclass draws its shape once into a template path that is
 * centered on the origin and sized by BaseSize. CreatePath copies that template, scales it to a
 * target rectangle's height and centers it in that rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal abstract class AbstractGlyph : IDisposable
    {
        public abstract bool PreferSmoothing
        {
            get;
        }

        protected abstract SizeF BaseSize
        {
            get;
        }

        protected abstract void SetupPath(GraphicsPath path);

        protected readonly GraphicsPath _path = new GraphicsPath();

        protected AbstractGlyph()
        {
            // SetupPath runs from the base constructor, before any derived constructor body, so an
            // override must not rely on derived instance fields.
            InitPath();
        }

        private void InitPath()
        {
            SetupPath(_path);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _path.Dispose();
        }

        protected RectangleF BaseRect {
            get
            {
                return new RectangleF(-BaseSize.Width / 2,
                                      -BaseSize.Height / 2,
                                       BaseSize.Width,
                                       BaseSize.Height);
            }
        }

        public GraphicsPath CreatePath(RectangleF rect, out RectangleF glyphRect)
        {
            // Scaling uses only the height, so the width follows the glyph's own aspect ratio. For
            // a 24x24 base and a 48x24 rect at the origin, the scale is 1, the center is (24,12)
            // and glyphRect is (12,0,24,24).
            float scale = rect.Height / BaseSize.Height;
            float x = rect.X + rect.Width / 2;
            float y = rect.Y + rect.Height / 2;

            Matrix m = new Matrix();
            m.Translate(x, y);
            m.Scale(scale, scale);

            glyphRect = TransformRect(BaseRect, scale, x, y);

            // The caller owns and must dispose the returned path. The template stays untransformed
            // because it is copied before the transform is applied.
            GraphicsPath gp = new GraphicsPath();
            gp.AddPath(_path, false);
            gp.Transform(m);
            return gp;
        }

        /// <summary>
        /// Applies the same scale-then-translate as the matrix in CreatePath, so glyphRect matches
        /// the bounds of the transformed path.
        /// </summary>
        private static RectangleF TransformRect(RectangleF rect, float scale, float translateX, float translateY)
        {
            return new RectangleF(rect.X * scale + translateX,
                                  rect.Y * scale + translateY,
                                  rect.Width * scale,
                                  rect.Height * scale);
        }
    }
}
