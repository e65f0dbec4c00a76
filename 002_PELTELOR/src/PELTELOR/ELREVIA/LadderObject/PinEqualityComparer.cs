/*
 * Compares pins by name and then modifier through one shared instance that ignores network IDs and
 * sets no whitespace or comment flags; the name is not trimmed.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;
    
    public sealed class PinEqualityComparer : EqualityComparerBase<Pin>
    {
        public static readonly PinEqualityComparer Instance = new PinEqualityComparer();


        private PinEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Pin obj)
        {
            yield return obj.Name;
            yield return obj.Modifier;
        }

        #endregion
    }
}
