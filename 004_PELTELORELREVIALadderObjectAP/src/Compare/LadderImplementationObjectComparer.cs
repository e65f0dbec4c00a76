/*
 * Provides the ladder-specific comparison used by project compare.
 * LadderImplementationObjectComparer claims ladder implementation objects and decides equality by
 * comparing their data models. LadderDiffItem is an immutable record that pairs a left and a right
 * element with their diff state.
 */
namespace PELTELOR.ELREVIA.LadderObjectAP.Compare
{
    using System;
    using System.Diagnostics;
    using PELTELOR.ELREVIA.LadderObject;
    using PELTELOR.ELREVIA.LadderObject.Compare;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.ProjectCompare;

    /// <summary>
    /// The debugger shows only the diff state, because ToString returns it and nq drops the quotes.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    internal sealed class LadderDiffItem : ILadderDiffItem
    {
        public object LeftItem { get; }
        public object RightItem { get; }
        public LadderDiffState DiffState { get; }

        public LadderDiffItem(object oLeft, object oRight, LadderDiffState state)
        {
            LeftItem = oLeft;
            RightItem = oRight;
            DiffState = state;
        }

        public override string ToString()
        {
            return DiffState.ToString();
        }
    }

    [TypeGuid("{178268F2-D1B6-473F-AD83-5431D6B9B50B}")]
    public class LadderImplementationObjectComparer : IEmbeddedObjectComparer
    {
        #region IEmbeddedObjectComparer Members

        public bool AcceptsObjectType(Type embeddedObjectType)
        {
            // A null type is rejected, and types derived from LadderImplementationObject are
            // accepted as well.
            return embeddedObjectType != null && typeof(LadderImplementationObject).IsAssignableFrom(embeddedObjectType);
        }

        public bool CheckEquality(IEmbeddedObject leftEmbeddedObject, IEmbeddedObject rightEmbeddedObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties)
        {
            var leftLDObject = (ILadderImplementationObject)leftEmbeddedObject;
            var rightLDObject = (ILadderImplementationObject)rightEmbeddedObject;

            // Exactly one null side counts as a difference and two null sides count as equal, so
            // the data model comparer only ever receives two objects.
            if ((leftLDObject == null && rightLDObject != null) ||
                (leftLDObject != null && rightLDObject == null))
            {
                return false;
            }

            if (leftLDObject == null)
            {
                return true;
            }

            var comparer = APEnvironment.CreateDataModelComparer();
            return comparer.Equals(leftLDObject.DataModel, rightLDObject.DataModel, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties);
        }

        #endregion
    }
}
