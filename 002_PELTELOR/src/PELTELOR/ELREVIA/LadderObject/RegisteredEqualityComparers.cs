/*
 * Maps a runtime Type to a non-generic IEqualityComparer for ladder model types and a few value
 * types. It keeps five lookup tables, one per comparison mode. Get picks a table from its flags
 * and looks up the exact type. For an array type, Get builds an element-wise comparer from the
 * element type's entry and caches it in that table. The tables are static readonly dictionaries
 * built by copying: a common seed, two network-id variants built from it, and three
 * whitespace/comment variants built from the ignore-network-ids variant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ELREVIA.LadderObject
{
    /// <summary>
    /// The class holds no instance state. The cache writes in Get change the chosen table for the
    /// rest of the process.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Less code complexity is more valuable than less class coupling")]
    internal static class RegisteredEqualityComparers
    {
        /// <summary>
        /// ignoreWhitespaces and ignoreComments default to false, so a call that passes only the
        /// first two arguments chooses between the two network-id tables.
        /// </summary>
        public static IEqualityComparer Get(Type type, bool considerNetworkIds, bool ignoreWhitespaces = false, bool ignoreComments = false)
        {
            // The flags are tested in priority order: both ignore flags, then whitespace, then
            // comments, and only then considerNetworkIds. With any ignore flag set,
            // considerNetworkIds has no effect and network ids are ignored. For example,
            // Get(typeof(Network), true, true) returns NetworkEqualityComparer.IgnoreWhitespaces,
            // not ConsiderId.
            var dict =
                ignoreWhitespaces && ignoreComments
                    ?
                        s_dictIgnoreAll
                    :
                ignoreWhitespaces
                    ?
                        s_dictIgnoreWhitespaces
                    :
                ignoreComments
                    ?
                        s_dictIgnoreComments
                    :
                considerNetworkIds
                    ?
                        s_dictConsiderNetworkIds
                    :
                    s_dictIgnoreNetworkIds;

            // The lookup matches the exact type only, with no search of base types or interfaces.
            // The ILadderElement entry is returned only when typeof(ILadderElement) itself is
            // passed, and an unregistered subclass of Contact falls through.
            if(dict.TryGetValue(type, out var comparer))
                return comparer;

            // For Contact[], this wraps the Contact comparer in an ArrayEqualityComparer and
            // stores it under Contact[], so later calls hit the lookup above. Only one array level
            // is resolved per call: Contact[][] succeeds only if Contact[] was already cached in
            // the same table. Each table caches separately.
            if(type.IsArray && dict.TryGetValue(type.GetElementType(), out var elementTypeComparer))
                return dict[type] = new ArrayEqualityComparer(elementTypeComparer);

            // Any other type ends here, for example int or List<Contact>.
            throw new InvalidOperationException($"No equality comparer has been registered for type {type}.");
        }

        /// <summary>
        /// This seed holds the entries shared by every mode unless a variant overrides them. Get
        /// never selects it directly; it is only copied into the tables below. It has no
        /// LadderDataModel or Network entry, since those differ between the two network-id
        /// variants.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictCommon =
            new Dictionary<Type, IEqualityComparer>
            {
                [typeof(Modifier)] = ModifierEqualityComparer.Instance,
                [typeof(Operand)] = OperandEqualityComparer.Instance,

                [typeof(Contact)] = ContactEqualityComparer.Instance,
                [typeof(Coil)] = CoilEqualityComparer.Instance,
                [typeof(Jump)] = JumpEqualityComparer.Instance,
                [typeof(Return)] = ReturnEqualityComparer.Instance,
                [typeof(InVariable)] = InVariableEqualityComparer.Instance,
                [typeof(OutVariable)] = OutVariableEqualityComparer.Instance,

                [typeof(ParallelOpen)] = ParallelOpenEqualityComparer.Instance,
                [typeof(ParallelClosed)] = ParallelClosedEqualityComparer.Instance,

                [typeof(Sequence)] = SequenceEqualityComparer.Instance,

                [typeof(Pin)] = PinEqualityComparer.Instance,
                [typeof(Input)] = InputEqualityComparer.Instance,
                [typeof(Output)] = OutputEqualityComparer.Instance,
                [typeof(Block)] = BlockEqualityComparer.Instance,
                [typeof(StructuredTextBlock)] = StructuredTextBlockEqualityComparer.Instance,

                [typeof(ILadderElement)] = MemberValueEqualityComparer.IgnoreNetworkIds,

                [typeof(string)] = StableStringEqualityComparer.Instance,
                [typeof(bool)] = EqualityComparer<bool>.Default,
                [typeof(PELTELOR.ElreVia.Core.LanguageModel.Operator)] = EqualityComparer<PELTELOR.ElreVia.Core.LanguageModel.Operator>.Default,
                [typeof(Edge)] = EqualityComparer<Edge>.Default,
                [typeof(Storage)] = EqualityComparer<Storage>.Default,
                [typeof(CallType)] = EqualityComparer<CallType>.Default,
            };

        /// <summary>
        /// The copy constructor reads s_dictCommon during static initialization, which follows
        /// textual order. The seed must therefore stay declared above this field, or the copy
        /// receives null and type initialization fails.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictConsiderNetworkIds =
            new Dictionary<Type, IEqualityComparer>(s_dictCommon)
            {
                [typeof(LadderDataModel)] = LadderDataModelEqualityComparer.ConsiderNetworkIds,
                [typeof(Network)] = NetworkEqualityComparer.ConsiderId
            };

        /// <summary>
        /// This table is the base for the three whitespace/comment tables. It must stay declared
        /// above them for the same initialization-order reason.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictIgnoreNetworkIds =
            new Dictionary<Type, IEqualityComparer>(s_dictCommon)
            {
                [typeof(LadderDataModel)] = LadderDataModelEqualityComparer.IgnoreNetworkIds,
                [typeof(Network)] = NetworkEqualityComparer.IgnoreId
            };

        /// <summary>
        /// This table overrides the composite and element types with their IgnoreWhitespaces
        /// comparers. Keys not listed here keep their inherited comparer, such as Modifier, Jump,
        /// Return, Pin, string, bool and the enum types. For example, Get(typeof(Jump), false,
        /// ignoreWhitespaces: true) returns JumpEqualityComparer.Instance.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictIgnoreWhitespaces =
            new Dictionary<Type, IEqualityComparer>(s_dictIgnoreNetworkIds)
            {
                [typeof(LadderDataModel)] = LadderDataModelEqualityComparer.IgnoreWhitespaces,
                [typeof(Network)] = NetworkEqualityComparer.IgnoreWhitespaces,

                [typeof(ParallelOpen)] = ParallelOpenEqualityComparer.IgnoreWhitespaces,
                [typeof(ParallelClosed)] = ParallelClosedEqualityComparer.IgnoreWhitespaces,
                
                [typeof(Sequence)] = SequenceEqualityComparer.IgnoreWhitespaces,
                
                [typeof(Block)] = BlockEqualityComparer.IgnoreWhitespaces,
                [typeof(StructuredTextBlock)] = StructuredTextBlockEqualityComparer.IgnoreWhitespaces,
                [typeof(Input)] = InputEqualityComparer.IgnoreWhitespaces,
                [typeof(Output)] = OutputEqualityComparer.IgnoreWhitespaces,

                [typeof(InVariable)] = InVariableEqualityComparer.IgnoreWhitespaces,
                [typeof(OutVariable)] = OutVariableEqualityComparer.IgnoreWhitespaces,
                [typeof(Contact)] = ContactEqualityComparer.IgnoreWhitespaces,
                [typeof(Coil)] = CoilEqualityComparer.IgnoreWhitespaces,
                [typeof(Operand)] = OperandEqualityComparer.IgnoreWhitespaces,

                [typeof(ILadderElement)] = MemberValueEqualityComparer.IgnoreWhitespaces
            };

        /// <summary>
        /// This table overrides the same set of keys as the whitespace table, using the
        /// IgnoreComments comparers. It is chosen only when ignoreComments is true and
        /// ignoreWhitespaces is false.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictIgnoreComments =
            new Dictionary<Type, IEqualityComparer>(s_dictIgnoreNetworkIds)
            {
                [typeof(LadderDataModel)] = LadderDataModelEqualityComparer.IgnoreComments,
                [typeof(Network)] = NetworkEqualityComparer.IgnoreComments,

                [typeof(ParallelOpen)] = ParallelOpenEqualityComparer.IgnoreComments,
                [typeof(ParallelClosed)] = ParallelClosedEqualityComparer.IgnoreComments,

                [typeof(Sequence)] = SequenceEqualityComparer.IgnoreComments,

                [typeof(Block)] = BlockEqualityComparer.IgnoreComments,
                [typeof(StructuredTextBlock)] = StructuredTextBlockEqualityComparer.IgnoreComments,
                [typeof(Input)] = InputEqualityComparer.IgnoreComments,
                [typeof(Output)] = OutputEqualityComparer.IgnoreComments,

                [typeof(InVariable)] = InVariableEqualityComparer.IgnoreComments,
                [typeof(OutVariable)] = OutVariableEqualityComparer.IgnoreComments,
                [typeof(Contact)] = ContactEqualityComparer.IgnoreComments,
                [typeof(Coil)] = CoilEqualityComparer.IgnoreComments,
                [typeof(Operand)] = OperandEqualityComparer.IgnoreComments,

                [typeof(ILadderElement)] = MemberValueEqualityComparer.IgnoreComments
            };

        /// <summary>
        /// This table is used only when both ignore flags are true. It overrides the same keys with
        /// the IgnoreAll comparers, and every other key keeps the ignore-network-ids comparer.
        /// </summary>
        private static readonly Dictionary<Type, IEqualityComparer> s_dictIgnoreAll =
            new Dictionary<Type, IEqualityComparer>(s_dictIgnoreNetworkIds)
            {
                [typeof(LadderDataModel)] = LadderDataModelEqualityComparer.IgnoreAll,
                [typeof(Network)] = NetworkEqualityComparer.IgnoreAll,

                [typeof(ParallelOpen)] = ParallelOpenEqualityComparer.IgnoreAll,
                [typeof(ParallelClosed)] = ParallelClosedEqualityComparer.IgnoreAll,

                [typeof(Sequence)] = SequenceEqualityComparer.IgnoreAll,

                [typeof(Block)] = BlockEqualityComparer.IgnoreAll,
                [typeof(StructuredTextBlock)] = StructuredTextBlockEqualityComparer.IgnoreAll,
                [typeof(Input)] = InputEqualityComparer.IgnoreAll,
                [typeof(Output)] = OutputEqualityComparer.IgnoreAll,

                [typeof(InVariable)] = InVariableEqualityComparer.IgnoreAll,
                [typeof(OutVariable)] = OutVariableEqualityComparer.IgnoreAll,
                [typeof(Contact)] = ContactEqualityComparer.IgnoreAll,
                [typeof(Coil)] = CoilEqualityComparer.IgnoreAll,
                [typeof(Operand)] = OperandEqualityComparer.IgnoreAll,

                [typeof(ILadderElement)] = MemberValueEqualityComparer.IgnoreAll
            };
    }
}
