/*
 * Specialises ContactLikeLayoutBuilder only by returning the coil glyph from Glyph; both
 * constructors pass the options and the optional data object path to the base unchanged.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class CoilLayoutBuilder : ContactLikeLayoutBuilder<CoilLayoutBuilder>
    {
        public CoilLayoutBuilder(LayoutOptions options)
            : base(options)
        {
        }

        public CoilLayoutBuilder(LayoutOptions options, ILadderPath dataObjectPath)
            : base(options, dataObjectPath)
        {
        }

        protected override RenderingAttributes.Glyph Glyph => RenderingAttributes.Glyph.Coil;
    }
}
