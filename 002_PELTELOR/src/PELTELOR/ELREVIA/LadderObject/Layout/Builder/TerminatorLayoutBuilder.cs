/*
 * Produces the right-hand rail end by overriding Build to use the right power rail glyph together
 * with the network-closed marker. Unlike the base, its stretch shelf carries no hint. The
 * constructors optionally pass a path for the element.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class TerminatorLayoutBuilder : PowerRailLikeLayoutBuilder<TerminatorLayoutBuilder>
    {
        public TerminatorLayoutBuilder()
            : base()
        {
            
        }

        public TerminatorLayoutBuilder(ILadderPath path)
            : base(path)
        {
            
        }

        public override ContainerElementBase Build()
        {
            var ple = new PlainElement(1, 1, null, _path);

            ple.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.RightPowerRail);
            ple.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.NetworkIsClosed, null);

            return new StretchShelfElement(new LayoutElementBase[] { ple }, new[]{0});
        }
    }
}
