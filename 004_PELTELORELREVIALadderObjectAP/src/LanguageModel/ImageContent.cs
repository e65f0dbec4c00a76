/*
 * Wraps a picture as PNG bytes with a MIME type, for use as a block's image content. Operator
 * blocks look up a prebuilt icon in one of two static tables: a normal set, and a gray set for
 * commented-out blocks. Other blocks take the rendered or faded image from their image property.
 * Both paths end in GetImageContent, which turns a missing image into null instead of content.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObjectAP.LanguageModel;
using PELTELOR.ELREVIA.LadderObjectAP.Util;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.POUImage;
using LadderIcons = PELTELOR.ELREVIA.LadderObjectAP.Icons;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    public sealed class ImageContent : IImageContent
    {
        public string MimeType { get; set; }

        public byte[] Content { get; set; }

        /// <summary>
        /// Encodes the image to PNG right away, so Content holds its own byte array and no longer
        /// depends on the Image object; the MemoryStream serves only this encoding.
        /// </summary>
        public ImageContent(Image image)
        {
            MimeType = "image/png";

            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                Content = ms.ToArray();
            }
        }

        internal static IImageContent GetImageContentForOperator(IOperatorInformation opInfo, bool outCommented)
        {
            Image img;

            // Only the thirteen comparison, logic and arithmetic operators have icons. Any other
            // operator, such as SEL or a conversion, leaves img null, and the method then returns
            // null.
            if (outCommented)
                operatorFadedImages.TryGetValue(opInfo.Operator, out img);
            else
                operatorImages.TryGetValue(opInfo.Operator, out img);
            
            return GetImageContent(img);
        }

        internal static IImageContent GetImageContentFromImageProperty(IPOUImageProperty2 prop, bool outCommented)
        {
            // The faded image is used for commented-out blocks, matching the gray icon table used
            // for operators.
            Image img = outCommented ? prop.FadedImage : prop.RenderedImage;
            return GetImageContent(img);
        }

        private static IImageContent GetImageContent(Image image)
        {
            // A null image gives null content, which callers receive as it is.
            if (image == null)
                return null;

            ImageContent imageContent = new ImageContent(image);
            return imageContent.MimeType == string.Empty ? null : imageContent;
        }

        /// <summary>
        /// Filled once by the static initializer. The keys must match operatorFadedImages, so that
        /// a faded lookup finds an icon whenever a normal lookup does.
        /// </summary>
        internal static readonly Dictionary<Operator, Image> operatorImages = new Dictionary<Operator, Image>()
        {
            { Operator.Eq, ImageUtil.GetImageFromIcon(LadderIcons.OperatorEqBig) },
            { Operator.Ne, ImageUtil.GetImageFromIcon(LadderIcons.OperatorNeBig) },
            { Operator.Lt, ImageUtil.GetImageFromIcon(LadderIcons.OperatorLtBig) },
            { Operator.Gt, ImageUtil.GetImageFromIcon(LadderIcons.OperatorGtBig) },
            { Operator.Le, ImageUtil.GetImageFromIcon(LadderIcons.OperatorLeBig) },
            { Operator.Ge, ImageUtil.GetImageFromIcon(LadderIcons.OperatorGeBig) },
            { Operator.And, ImageUtil.GetImageFromIcon(LadderIcons.OperatorAndBig) },
            { Operator.Or, ImageUtil.GetImageFromIcon(LadderIcons.OperatorOrBig) },
            { Operator.Xor, ImageUtil.GetImageFromIcon(LadderIcons.OperatorXorBig) },
            { Operator.Add, ImageUtil.GetImageFromIcon(LadderIcons.OperatorAddBig) },
            { Operator.Sub, ImageUtil.GetImageFromIcon(LadderIcons.OperatorSubBig) },
            { Operator.Mul, ImageUtil.GetImageFromIcon(LadderIcons.OperatorMulBig) },
            { Operator.Div, ImageUtil.GetImageFromIcon(LadderIcons.OperatorDivBig) }
        };

        /// <summary>
        /// Gray counterparts of operatorImages, with the same thirteen keys.
        /// </summary>
        internal static readonly Dictionary<Operator, Image> operatorFadedImages = new Dictionary<Operator, Image>()
        {
            { Operator.Eq, ImageUtil.GetImageFromIcon(LadderIcons.OperatorEqGrayBig) },
            { Operator.Ne, ImageUtil.GetImageFromIcon(LadderIcons.OperatorNeGrayBig) },
            { Operator.Lt, ImageUtil.GetImageFromIcon(LadderIcons.OperatorLtGrayBig) },
            { Operator.Gt, ImageUtil.GetImageFromIcon(LadderIcons.OperatorGtGrayBig) },
            { Operator.Le, ImageUtil.GetImageFromIcon(LadderIcons.OperatorLeGrayBig) },
            { Operator.Ge, ImageUtil.GetImageFromIcon(LadderIcons.OperatorGeGrayBig) },
            { Operator.And, ImageUtil.GetImageFromIcon(LadderIcons.OperatorAndGrayBig) },
            { Operator.Or, ImageUtil.GetImageFromIcon(LadderIcons.OperatorOrGrayBig) },
            { Operator.Xor, ImageUtil.GetImageFromIcon(LadderIcons.OperatorXorGrayBig) },
            { Operator.Add, ImageUtil.GetImageFromIcon(LadderIcons.OperatorAddGrayBig) },
            { Operator.Sub, ImageUtil.GetImageFromIcon(LadderIcons.OperatorSubGrayBig) },
            { Operator.Mul, ImageUtil.GetImageFromIcon(LadderIcons.OperatorMulGrayBig) },
            { Operator.Div, ImageUtil.GetImageFromIcon(LadderIcons.OperatorDivGrayBig) }
        };
    }
}
