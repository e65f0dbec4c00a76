/*
 * A power rail builder with no behavior of its own; its two constructors forward to the base
 * class, with or without a ladder path.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class PowerRailLayoutBuilder : PowerRailLikeLayoutBuilder<PowerRailLayoutBuilder>
    {
        public PowerRailLayoutBuilder() : base()
        {
            
        }
        public PowerRailLayoutBuilder(ILadderPath path) : base(path)
        {
            
        }

    }
}
