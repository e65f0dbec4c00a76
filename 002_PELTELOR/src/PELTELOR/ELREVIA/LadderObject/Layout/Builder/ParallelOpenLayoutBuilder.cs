/*
 * Supplies the open-parallel variant of the shared parallel layout, passing options and an
 * optional data object path to the base class. It uses the ParallelOpen glyph and answers false
 * for EndGlyphWithConnection.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class ParallelOpenLayoutBuilder : ParallelLikeLayoutBuilder<ParallelOpenLayoutBuilder>
    {
        public ParallelOpenLayoutBuilder(LayoutOptions options) : base(options)
        {

        }

        public ParallelOpenLayoutBuilder(LayoutOptions options, ILadderPath dataObjectPath) : base(options, dataObjectPath)
        {
        }

        protected override Glyph Glyph
        {
            get { return Glyph.ParallelOpen; }
        }

        protected override bool EndGlyphWithConnection
        {
            get { return false; }
        }

    }
}
