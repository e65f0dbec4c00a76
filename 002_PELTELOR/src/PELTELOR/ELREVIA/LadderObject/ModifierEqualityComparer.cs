namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    /// <summary>
    /// Compares modifiers by their negation, edge and storage values, with a single configuration.
    /// </summary>
    public sealed class ModifierEqualityComparer : EqualityComparerBase<Modifier>
    {
        public static readonly ModifierEqualityComparer Instance = new ModifierEqualityComparer();

        private ModifierEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Modifier obj)
        {
            yield return obj.Negation;
            yield return obj.Edge;
            yield return obj.Storage;
        }

        #endregion

    }
}
