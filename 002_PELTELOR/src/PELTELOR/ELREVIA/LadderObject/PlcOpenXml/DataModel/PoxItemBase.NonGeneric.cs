/*
 * Serves as the base for identified ladder items, each with a local id, reference ids and output
 * expressions. Typed equality is left to subclasses, hashing mixes runtime type with the id, and
 * the debugger view shows ToString.
 */
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("{ToString(),nq}")]
    internal abstract class PoxItemBase : IEquatable<PoxItemBase>
    {
        #region Attribute

        public ulong LocalId { get; protected set; }

        public ulong[][] RefLocalIds { get; protected set; }

        public string[] OutExpressions { get; protected set; }

        #endregion

        public override bool Equals(object obj)
        {
            var other = obj as PoxItemBase;
            // Null or any object of another type yields false.
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            // The cast keeps only the low bits of LocalId, so distinct ids can share hashes.
            return GetType().GetHashCode() ^ (int)LocalId;
        }

        public override string ToString()
        {
            try
            {
                // A null element or an exception falls back to the quoted type name.
                if (CreateElement()?.ToString() is string description)
                    return description;
            }
            catch { }

            return $"'{GetType().Name}'";
        }


        #region Abstract methods

        public abstract PELTELOR.ELREVIA.LadderObject.ILadderElement CreateElement();

        public abstract bool Equals(PoxItemBase other);

        #endregion
    }
}
