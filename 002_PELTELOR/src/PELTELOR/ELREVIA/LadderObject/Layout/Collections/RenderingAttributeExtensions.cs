/*
 * Extension methods let a dictionary keyed by RenderingAttributes.GraphicalElement be filled as a
 * set of flags. A key added with a null value marks that element as present, and the AddIf forms
 * add their key only when the condition is true.
 */
using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Collections
{
    internal static class RenderingAttributeExtensions
    {
        public static void Add(this IDictionary<RenderingAttributes.GraphicalElement, object> self, RenderingAttributes.GraphicalElement attribute)
        {
            self.Add(attribute, null);
        }

        /// <summary>
        /// Flag form of AddIf: the key is added with a null value, and a false condition leaves the
        /// dictionary unchanged.
        /// </summary>
        public static void AddIf(this IDictionary<RenderingAttributes.GraphicalElement, object> self, RenderingAttributes.GraphicalElement flag, bool condition)
        {
            AddIf(self, flag, null, condition);
        }

        public static void AddIf(this IDictionary<RenderingAttributes.GraphicalElement, object> self, RenderingAttributes.GraphicalElement attribute, object value, bool condition)
        {
            if (condition)
            {
                self.Add(attribute, value);
            }
        }
    }
}
