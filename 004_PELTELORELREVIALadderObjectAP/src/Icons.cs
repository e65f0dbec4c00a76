/*
 * Builds one 32 by 32 icon for each of the 13 operator blocks, in a plain and a Gray variant: 26
 * in all. All of them are created by the type initializer. Each getter then returns that same Icon
 * object every time.
 */
using System.Drawing;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// The icons of the operator blocks. The art is missing, so each is a blank placeholder of the
    /// size the blocks show.
    /// </summary>
    internal static class Icons
    {
        /// <summary>
        /// The bitmap is transparent because it is never drawn on.
        /// </summary>
        private static Icon Blank()
        {
            using (var bitmap = new Bitmap(32, 32))
            {
                // The icon is made from the bitmap's icon handle, and the bitmap itself is
                // disposed when the using block ends.
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }

        /// <summary>
        /// Each property calls Blank separately, so no two properties share an Icon instance.
        /// </summary>
        internal static Icon OperatorEqBig { get; } = Blank();

        internal static Icon OperatorNeBig { get; } = Blank();

        internal static Icon OperatorLtBig { get; } = Blank();

        internal static Icon OperatorGtBig { get; } = Blank();

        internal static Icon OperatorLeBig { get; } = Blank();

        internal static Icon OperatorGeBig { get; } = Blank();

        internal static Icon OperatorAndBig { get; } = Blank();

        internal static Icon OperatorOrBig { get; } = Blank();

        internal static Icon OperatorXorBig { get; } = Blank();

        internal static Icon OperatorAddBig { get; } = Blank();

        internal static Icon OperatorSubBig { get; } = Blank();

        internal static Icon OperatorMulBig { get; } = Blank();

        internal static Icon OperatorDivBig { get; } = Blank();

        /// <summary>
        /// The Gray set repeats the thirteen operators in the same order as the plain set.
        /// </summary>
        internal static Icon OperatorEqGrayBig { get; } = Blank();

        internal static Icon OperatorNeGrayBig { get; } = Blank();

        internal static Icon OperatorLtGrayBig { get; } = Blank();

        internal static Icon OperatorGtGrayBig { get; } = Blank();

        internal static Icon OperatorLeGrayBig { get; } = Blank();

        internal static Icon OperatorGeGrayBig { get; } = Blank();

        internal static Icon OperatorAndGrayBig { get; } = Blank();

        internal static Icon OperatorOrGrayBig { get; } = Blank();

        internal static Icon OperatorXorGrayBig { get; } = Blank();

        internal static Icon OperatorAddGrayBig { get; } = Blank();

        internal static Icon OperatorSubGrayBig { get; } = Blank();

        internal static Icon OperatorMulGrayBig { get; } = Blank();

        internal static Icon OperatorDivGrayBig { get; } = Blank();
    }
}
