/*
 * Converts an icon into a bitmap for places that need an Image.
 */
using System.Drawing;

namespace PELTELOR.ELREVIA.LadderObjectAP.Util
{
    public static class ImageUtil
    {
        public static Image GetImageFromIcon(Icon icon)
        {
            return icon.ToBitmap();
        }
    }
}
