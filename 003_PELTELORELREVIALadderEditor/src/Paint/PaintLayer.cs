using System;
using System.Collections.Generic;
using System.Drawing;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// The layers a painter schedules into, in painting order: a later layer covers an earlier
    /// one.
    /// </summary>
    internal enum PaintLayer
    {
        /// <summary>
        /// Fills behind everything else, such as the background of a block box.
        /// </summary>
        Background,
        /// <summary>
        /// Glyphs, connection lines, borders and texts.
        /// </summary>
        Foreground,
        /// <summary>
        /// Overlays that depend on the editor state, such as the fading of out-commented networks,
        /// the hover highlight and position markers.
        /// </summary>
        OverlayConditional,
        /// <summary>
        /// Overlays that stay on top of everything: modifications and the selection.
        /// </summary>
        Overlay,
    }

    /// <summary>
    /// Collects paint actions per layer while the layout is walked and runs them in layer order
    /// when flushed, so that the walk order of the elements does not decide what covers what.
    /// </summary>
    internal sealed class PaintLayers
    {
        private readonly List<Action<Graphics>>[] _actions;
        private readonly List<Action<Graphics>>[] _actionsOnTop;

        public PaintLayers()
        {
            int count = Enum.GetValues(typeof(PaintLayer)).Length;
            _actions = new List<Action<Graphics>>[count];
            _actionsOnTop = new List<Action<Graphics>>[count];
            for (int i = 0; i < count; i++)
            {
                _actions[i] = new List<Action<Graphics>>();
                _actionsOnTop[i] = new List<Action<Graphics>>();
            }
        }

        /// <summary>
        /// Schedules paint for the given layer. Within a layer, actions run in the order they were
        /// scheduled; actions scheduled with onTop run after all the others of that layer.
        /// </summary>
        public void SchedulePaint(PaintLayer layer, bool onTop, Action<Graphics> paint)
        {
            (onTop ? _actionsOnTop : _actions)[(int)layer].Add(paint);
        }

        /// <summary>
        /// Runs all scheduled actions layer by layer and forgets them, so a second flush paints
        /// nothing.
        /// </summary>
        public void Flush(Graphics g)
        {
            for (int i = 0; i < _actions.Length; i++)
            {
                foreach (var paint in _actions[i])
                {
                    paint(g);
                }
                foreach (var paint in _actionsOnTop[i])
                {
                    paint(g);
                }
                _actions[i].Clear();
                _actionsOnTop[i].Clear();
            }
        }
    }
}
