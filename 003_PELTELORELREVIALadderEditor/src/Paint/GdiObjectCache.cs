using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Hands out pens, brushes and styled fonts by colour id and keeps each one for the whole
    /// paint, so an object asked for twice is created once. Dispose releases them all; objects
    /// handed out must not be used after that.
    /// </summary>
    internal sealed class GdiObjectCache : IDisposable
    {
        /// <summary>
        /// The colour ids the layout builders and the painters use. Ids starting with "__" are
        /// the painters' own; the others are written by the layout builders.
        /// </summary>
        private static readonly Dictionary<string, Color> s_colors = new Dictionary<string, Color>
        {
            { "standarditemforeground", Color.Black },
            { "standarditembackground", Color.White },
            { "networkseparator", Color.FromArgb(160, 160, 160) },
            { "symbolareaseparator", Color.FromArgb(210, 210, 210) },
            { "defaultbackgroundopaque", Color.FromArgb(160, 255, 255, 255) },
            { "__textelementshadedbackground", Color.FromArgb(228, 228, 228) },
            { "__commenttext", Color.DarkGreen },
            { "__defaulttext", Color.Black },
            { "__positionmarker", Color.FromArgb(255, 140, 0) },
            { "__bookmark", Color.FromArgb(0, 120, 215) },
            { "__selectionbackground", Color.FromArgb(70, 51, 153, 255) },
            { "__selectionborder", Color.FromArgb(51, 153, 255) },
            { "__hoverbackground", Color.FromArgb(35, 51, 153, 255) },
            { "__modificationadded", Color.FromArgb(70, 0, 176, 80) },
            { "__modificationdeleted", Color.FromArgb(70, 255, 0, 0) },
            { "__modificationchanged", Color.FromArgb(70, 0, 112, 255) },
            { "__monitoringtrue", Color.FromArgb(0, 102, 204) },
            { "__monitoringfalse", Color.FromArgb(64, 64, 64) },
            { "__breakpoint", Color.FromArgb(200, 0, 0) },
            { "__breakpointhit", Color.FromArgb(255, 200, 0) },
        };

        private readonly Dictionary<Tuple<string, float>, Pen> _pens = new Dictionary<Tuple<string, float>, Pen>();
        private readonly Dictionary<string, Brush> _brushes = new Dictionary<string, Brush>();
        private readonly Dictionary<Tuple<Font, FontStyle>, Font> _fonts = new Dictionary<Tuple<Font, FontStyle>, Font>();

        /// <summary>
        /// Returns the pen of the given colour and width; an unknown or null id gives a black
        /// pen.
        /// </summary>
        public Pen GetPen(string colorId, float width)
        {
            var key = Tuple.Create(colorId ?? string.Empty, width);
            if (!_pens.TryGetValue(key, out Pen pen))
            {
                pen = new Pen(GetColor(colorId, Color.Black), width);
                _pens.Add(key, pen);
            }
            return pen;
        }

        /// <summary>
        /// Returns the solid brush of the given colour; an unknown or null id gives a white brush.
        /// </summary>
        public Brush GetBrush(string colorId)
        {
            var key = colorId ?? string.Empty;
            if (!_brushes.TryGetValue(key, out Brush brush))
            {
                brush = new SolidBrush(GetColor(colorId, Color.White));
                _brushes.Add(key, brush);
            }
            return brush;
        }

        /// <summary>
        /// Returns font in the given style. The font itself is returned when it already has that
        /// style; it stays owned by the caller and is not disposed here.
        /// </summary>
        public Font GetFont(Font font, FontStyle style)
        {
            if (font.Style == style)
            {
                return font;
            }
            var key = Tuple.Create(font, style);
            if (!_fonts.TryGetValue(key, out Font styled))
            {
                styled = new Font(font, style);
                _fonts.Add(key, styled);
            }
            return styled;
        }

        private static Color GetColor(string colorId, Color fallback)
        {
            return colorId != null && s_colors.TryGetValue(colorId, out Color color) ? color : fallback;
        }

        public void Dispose()
        {
            foreach (var gdiObject in _pens.Values.Cast<IDisposable>().Concat(_brushes.Values).Concat(_fonts.Values))
            {
                gdiObject.Dispose();
            }
            _pens.Clear();
            _brushes.Clear();
            _fonts.Clear();
        }
    }
}
