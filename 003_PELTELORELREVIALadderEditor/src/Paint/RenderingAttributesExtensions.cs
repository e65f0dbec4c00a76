/*
 * Typed readers over a rendering-attribute dictionary keyed by GraphicalElement. Each accessor
 * goes through one of two helpers. GetAttribute returns the stored value when it has the requested
 * type and a fixed default otherwise. GetFlag treats a key as set only when it is present with a
 * null value. A null dictionary yields the default or false from every accessor, so callers need
 * no null check.
 */
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Layout;
using RenderingAttributes = System.Collections.Generic.IDictionary<PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes.GraphicalElement, object>;
using LayoutAttributes = PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;
using GraphicalElement = PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes.GraphicalElement;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    internal static class RenderingAttributesExtensions
    {
        public static LayoutAttributes.Glyph? Glyph(this RenderingAttributes self)
        {
            // The nullable default means an absent or wrongly typed entry reads as no glyph,
            // rather than as the enum's first value.
            return GetAttribute(self, GraphicalElement.Glyph, (LayoutAttributes.Glyph?)null);
        }

        public static bool ModifierNegated(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierNegated);
        }

        public static bool ModifierSet(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierSet);
        }

        public static bool ModifierReset(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierReset);
        }

        public static bool ModifierEdgeRising(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierEdgeRising);
        }

        public static bool ModifierEdgeFalling(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierEdgeFalling);
        }

        public static bool OverlayWithConnection(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.OverlayWithConnection);
        }

        public static bool BranchWithSink(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.BranchWithSink);
        }

        public static bool OverlayReplace(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.OverlayReplace);
        }

        public static bool ContainerSelectable(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ContainerSelectable);
        }

        /// <summary>
        /// Reads the ModifierCommentedOut key; the method name differs from the key it checks.
        /// </summary>
        public static bool OutCommentedNetwork(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ModifierCommentedOut);
        }

        public static LayoutAttributes.TextElementType TextElementType(this RenderingAttributes self)
        {
            // An absent entry reads as Plain here, and the two alignment readers below fall back
            // to Left and Top.
            return GetAttribute(self, GraphicalElement.TextElementType, LayoutAttributes.TextElementType.Plain);
        }

        public static LayoutAttributes.TextElementHorizontalAlignment TextElementHorizonalAlignment(this RenderingAttributes self)
        {
            return GetAttribute(self, GraphicalElement.TextElementHorizontalAlignment, LayoutAttributes.TextElementHorizontalAlignment.Left);
        }

        public static LayoutAttributes.TextElementVerticalAlignment TextElementVerticalAlignment(this RenderingAttributes self)
        {
            return GetAttribute(self, GraphicalElement.TextElementVerticalAlignment, LayoutAttributes.TextElementVerticalAlignment.Top);
        }

        public static bool TextElementShadedBackground(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.TextElementShadedBackground);
        }

        public static bool TextElementReadOnly(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.TextElementReadOnly);
        }

        public static bool TextElementMonitoring(this RenderingAttributes self)
        {
            // Derived from the text element type rather than from a key of its own, so an element
            // with no type entry reads as Plain and is not monitoring.
            return self.TextElementType() == LayoutAttributes.TextElementType.Monitoring;
        }

        public static bool TextElementBold(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.TextElementStyleBold);
        }

        public static bool TextElementItalic(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.TextElementStyleItalic);
        }

        public static bool TextElementUnderline(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.TextElementStyleUnderline);
        }

        public static string ContainerBorderColor(this RenderingAttributes self)
        {
            // Colors come back as the stored string, or null when absent; no parsing happens here.
            return GetAttribute(self, GraphicalElement.ContainerBorderColor, (string)null);
        }

        public static string ContainerBackgroundColor(this RenderingAttributes self)
        {
            return GetAttribute(self, GraphicalElement.ContainerBackgroundColor, (string)null);
        }

        public static LayoutAttributes.BorderEdges ContainerBorderEdges(this RenderingAttributes self)
        {
            // This reader and Modification below fall back to their None members when the entry is
            // absent.
            return GetAttribute(self, GraphicalElement.ContainerBorderEdges, LayoutAttributes.BorderEdges.None);
        }

        public static bool ContainerUsesThickBorders(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.ContainerUsesThickBorders);
        }

        public static bool DebugAxes(this RenderingAttributes self)
        {
            return GetFlag(self, GraphicalElement.DebugAxes);
        }

        public static LayoutAttributes.Modification Modification(this RenderingAttributes self)
        {
            return GetAttribute(self, GraphicalElement.Modification, LayoutAttributes.Modification.None);
        }

        private static T GetAttribute<T>(RenderingAttributes self, GraphicalElement key, T defaultValue)
        {
            object val;

            // The type test makes a value of the wrong type, or a stored null, fall back to
            // defaultValue instead of throwing. For example, a boxed string under TextElementType
            // gives Plain.
            if (self != null && self.TryGetValue(key, out val) && val is T)
            {
                return (T)val;
            }

            return defaultValue;
        }

        /// <summary>
        /// Unlike GetAttribute this is public, so callers can test any key with the same presence
        /// rule.
        /// </summary>
        public static bool GetFlag(RenderingAttributes self, GraphicalElement key)
        {
            object val;
            // A flag is the key's presence with a null value, not a boolean. A key mapped to a
            // boxed true, or to anything non-null, reads as false, as does a missing key.
            return self != null && self.TryGetValue(key, out val) && val == null;
        }
    }
}
