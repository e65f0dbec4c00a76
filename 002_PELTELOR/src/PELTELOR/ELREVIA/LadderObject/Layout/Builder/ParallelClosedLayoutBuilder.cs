/*
 * Supplies the closed-parallel variant of the shared parallel layout. It passes its options and
 * optional data object path straight to the base class, and differs only by choosing the
 * ParallelClosed glyph and answering true for EndGlyphWithConnection.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class ParallelClosedLayoutBuilder : ParallelLikeLayoutBuilder<ParallelClosedLayoutBuilder>
    {
        public ParallelClosedLayoutBuilder(LayoutOptions options) : base(options)
        {
            
        }
        public ParallelClosedLayoutBuilder(LayoutOptions options, ILadderPath dataObjectPath) : base(options, dataObjectPath)
        {
        }


        protected override Glyph Glyph
        {
            get { return Glyph.ParallelClosed; }
        }

        protected override bool EndGlyphWithConnection
        {
            get { return true; }
        }

    }
}
