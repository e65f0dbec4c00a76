/*
 * Specialises ContactLikeLayoutBuilder only by returning the contact glyph from Glyph; both
 * constructors hand the options and the optional data object path to the base unchanged.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class ContactLayoutBuilder : ContactLikeLayoutBuilder<ContactLayoutBuilder>
    {
        public ContactLayoutBuilder(LayoutOptions options)
            : base(options)
        {
        }

        public ContactLayoutBuilder(LayoutOptions options, ILadderPath dataObjectPath)
            : base(options, dataObjectPath)
        {
        }

        protected override RenderingAttributes.Glyph Glyph => RenderingAttributes.Glyph.Contact;
    }
}
