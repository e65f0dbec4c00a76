/*
 * Base for wrappers around elements deserialized from PLCopen XML bodies. It checks the element,
 * reads its local id, and reduces its connections to RefLocalIds (ids of connected items, one
 * array per input point) and OutExpressions (output expressions). Derived classes pick the
 * constructor matching their element: one connection point per side, or a sequence of points as
 * blocks have. Shared helpers translate XML negation, edge and storage flags into Modifier and
 * Operand objects for CreateElement. Equality is by element type and local id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using PELTELOR.ELREVIA.LadderObject.Util;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal abstract class PoxItemBase<TInner> : PoxItemBase
    {
        protected readonly TInner _inner;

        /// <summary>
        /// Both protected constructors chain here, so every wrapper rejects a null element or id
        /// getter before anything else is read.
        /// </summary>
        private PoxItemBase(TInner inner, Func<TInner, ulong> getLocalId)
        {
            inner.VerifyNotNull(nameof(inner));
            getLocalId.VerifyNotNull(nameof(getLocalId));


            _inner   = inner;
            LocalId  = getLocalId(inner);
        }

        /// <summary>
        /// Used for elements with at most one input and one output point; a null getter means that
        /// side is absent. The cast throws InvalidCastException when the object is not a TInner.
        /// </summary>
        protected PoxItemBase(object inner, Func<TInner, ulong> getLocalId, Func<TInner, connectionPointIn> getConnectionPointIn, Func<TInner, connectionPointOut> getConnectionPointOut)
            : this( (TInner)inner, getLocalId )
        {
            var converted            = (TInner)inner;

            // Only connection items are kept from the point's Items; e.g. connections to ids 4 and
            // 7 give RefLocalIds [[4, 7]], while no connections give an empty outer array rather
            // than [[]].
            ulong[]                    rlids = getConnectionPointIn?.Invoke(converted)?.Items?
                                                .OfType<connection>()
                                                .Select(c => c.refLocalId)
                                                .ToArray();
            RefLocalIds                      = rlids?.Length > 0
                                                ? new[] {rlids} : Array.Empty<ulong[]>();

            string expression                = getConnectionPointOut?.Invoke(converted)?.expression;
            OutExpressions                   = expression != null
                                                ? new [] { expression } : Array.Empty<string>();
        }

        /// <summary>
        /// Used for elements with several points per side; each input point becomes one row of ids,
        /// null points or points whose Items is null are dropped, and outputs without an expression
        /// are skipped.
        /// </summary>
        protected PoxItemBase(object inner, Func<TInner, ulong> getLocalId, Func<TInner, IEnumerable<connectionPointIn>> getConnectionPointsIn, Func<TInner, IEnumerable<connectionPointOut>> getConnectionPointsOut)
            :   this(
                    (TInner)inner,
                    getLocalId
                )
        {
            var converted            = (TInner)inner;
            RefLocalIds              = getConnectionPointsIn?.Invoke(converted)?
                                        .Select( cpi => cpi?.Items?.OfType<connection>().Select(c => c.refLocalId).ToArray() )
                                        .Where( rlids => rlids != null )
                                        .ToArray();

            OutExpressions           = getConnectionPointsOut?.Invoke(converted)?
                                        .Select(cpo => cpo?.expression)
                                        .Where(expression => expression != null)
                                        .ToArray()
                                       ?? Array.Empty<string>();
        }

        protected static Operand CreateOperand(string variable, bool negated, edgeModifierType edge, storageModifierType storage, XmlElement documentation)
        {
            Modifier modifier = CreateModifier(negated, edge, storage);
            // Documentation is reduced to its inner text, or null when absent.
            return new Operand( variable, documentation?.InnerText, modifier );
        }

        protected static Modifier CreateModifier(bool negated, edgeModifierType edge, storageModifierType storage)
        {
            // Edge and storage values other than rising, falling, set and reset map to None.
            Edge edgeModifier = Edge.None;
            if( edge == edgeModifierType.rising )
            {
                edgeModifier = Edge.Rising;
            }
            else if( edge == edgeModifierType.falling )
            {
                edgeModifier = Edge.Falling;
            }

            Storage storageModifier = Storage.None;
            if( storage == storageModifierType.set )
            {
                storageModifier = Storage.Set;
            }
            else if( storage == storageModifierType.reset )
            {
                storageModifier = Storage.Reset;
            }
            return new Modifier( negated, edgeModifier, storageModifier );
        }

        protected static bool HasNegation(addDataData[] addData, string relativeSchemaPart)
        {
            // True only when the addData entry named by the fixed prefix plus relativeSchemaPart
            // exists and its text parses as true; a missing entry or unparsable text gives false.
            string negationText = addData?.FirstOrDefault(ad => ad.name == $"http://www.3s-software.com/plcopenxml/{relativeSchemaPart}")?.Any?.InnerText;
            bool result;
            if (negationText != null)
            {
                return bool.TryParse(negationText, out result) && result;
            }
            return false;
        }

        public override bool Equals(PoxItemBase other)
        {
            // Wrappers of different element types never compare equal, even when they share a
            // local id.
            var otherTyped = other as PoxItemBase<TInner>;
            return otherTyped != null && LocalId == otherTyped.LocalId;
        }
    }
}
