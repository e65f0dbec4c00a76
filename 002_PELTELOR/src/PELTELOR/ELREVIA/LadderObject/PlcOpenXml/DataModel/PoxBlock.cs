/*
 * Adapts a deserialized FBD block into a ladder Block, or into a StructuredTextBlock when an
 * ST-code addData entry is present. Inputs and in-out variables share one running pin index. For
 * each index the block keeps a list of items that other code fills through GetInputSequenceList.
 * CreateElement turns each of those lists into a Sequence with the static SequenceGenerator.
 * Normalize changes the underlying element, so it only affects elements created after it runs.
 * Call types are read from and written back to addData text through two lookup tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

using static PELTELOR.ELREVIA.LadderObject.LadderServices;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxBlock : PoxItemBase<bodyFBDBlock>
    {
        public static readonly string ADD_DATA_FBDCALLTYPE = "http://www.3s-software.com/plcopenxml/fbdcalltype";
        public static readonly string ADD_DATA_STCODE      = "http://www.3s-software.com/plcopenxml/stcode";

        /// <summary>
        /// Maps the call-type text found in addData to CallType; the default ordinal comparer is
        /// used, so only exact lowercase matches succeed.
        /// </summary>
        private static readonly Dictionary<string, CallType> _fbd_to_callTypes = new Dictionary<string, CallType>
        {
            ["program"]       = CallType.Program,
            ["functionblock"] = CallType.FunctionBlock,
            ["function"]      = CallType.Function,
            ["action"]        = CallType.Action,

            ["program"]       = CallType.Program,
            ["method"]        = CallType.Method
        };

        /// <summary>
        /// Reverse table used by GetFBDCallType when writing a call type back as text;
        /// CallType.None has no entry here.
        /// </summary>
        private static readonly Dictionary<CallType, string> _callType_to_fbdcallTypes =
            new Dictionary<CallType, string>
                // keep in sync with _fbd_to_callTypes
            {
                [CallType.Program]       = "program",
                [CallType.FunctionBlock] = "functionblock",
                [CallType.Function]      = "function",
                [CallType.Action]        = "action",

                [CallType.Program]       = "program",
                [CallType.Method]        = "method"
            };

        /// <summary>
        /// Per input index, the items feeding that pin; filled through GetInputSequenceList and
        /// read again by CreateInput, so both must use the same numbering, inputs first and then
        /// in-out variables.
        /// </summary>
        private readonly Dictionary<int, List<PoxItemBase>> _inputSequences = new
            Dictionary<int, List<PoxItemBase>>();

        public PoxBlock(object block)
            :   base(
                    block,
                    b => b.localId,
                    GetConnectionPointsIn,
                    GetConnectionPointsOut)
        {
        }

        /// <summary>
        /// Must be assigned before CreateElement runs, since CreateInput invokes it for every input
        /// pin and a null delegate throws NullReferenceException.
        /// </summary>
        public static Func<List<PoxItemBase>, Sequence> SequenceGenerator { get; set; }

        // in one case the block is the owner of the sequence, so it gets the chance to
        // finalize the treatment of the block inside this sequence
        public List<PoxItemBase> GetInputSequenceList(int index)
        {
            List<PoxItemBase> result;
            // Creates the list on first request and stores it, so later calls with the same index
            // return the same instance and items the caller adds stay attached to that pin.
            _inputSequences.TryGetValue(index, out result);
            if (result == null)
            {
                result = new List<PoxItemBase>();
                _inputSequences[index] = result;
            }
            return result;
        }

        public void Normalize(List<PoxItemBase> owningSequence, int indexInOwningSequence)
        {
            // Operator types, those SymbolInformation knows by the upper-cased type name, get
            // anonymous pins: every formal parameter except EN and ENO is blanked, e.g. inputs EN,
            // IN1, IN2 keep EN and end with two empty names.
            if (SymbolInformation.GetOperatorInformation(_inner.typeName.ToUpperInvariant()) != null)
            {
                foreach (var inVar in _inner.inputVariables.Where(iv => iv.formalParameter != "EN"))
                {
                    inVar.formalParameter = string.Empty;
                }

                foreach (var inOutVar in _inner.inOutVariables.Where(iov => iov.formalParameter != "EN"))
                {
                    inOutVar.formalParameter = string.Empty;
                }

                foreach (var outVar in _inner.outputVariables.Where(ov => ov.formalParameter != "ENO"))
                {
                    outVar.formalParameter = string.Empty;
                }
            }
            else if (_inner.outputVariables.Length == 1 && (_inner.outputVariables[0].formalParameter == "Out1"))
            {
                // if the sequence contains only one item and if
                // it is the only OUT connected to the block, we remove them.
                if ((_inner.outputVariables[0].connectionPointOut?.expression == null) &&
                    (indexInOwningSequence == owningSequence.Count - 1))
                {
                    // Replaces the array with an empty one, so CreateElement builds the block with
                    // no outputs and hasEno false.
                    _inner.outputVariables = Array.Empty<bodyFBDBlockVariable2>();
                }
            }
        }

        public override ILadderElement CreateElement()
        {
            // One counter numbers inputs and in-out variables together; the lambdas capture it
            // and, because Select is lazy, numbering happens when ToArray enumerates them. With
            // two inputs and one in-out variable the pins get indices 0, 1 and 2.
            int index = 0;

            var inputs = _inner.inputVariables.Select(
                iv =>
                    CreateInput(index++, iv.formalParameter, iv.negated, iv.edge, iv.storage)
                );

            var inOutVars = _inner.inOutVariables.Select(
                iov =>
                    CreateInput(index++, iov.formalParameter, iov.negated, iov.edge, iov.storage)
                );

            // Materializing once matters: enumerating the lazy query a second time would keep
            // incrementing the shared counter and look up the wrong sequence lists.
            var ins = inputs.Concat(inOutVars).ToArray();

            index = 0;
            var outs = _inner.outputVariables.Select(
                ov =>
                    CreateOutput(ov.connectionPointOut?.expression, ov.formalParameter, ov.negated, ov.edge, ov.storage, ov.documentation)
                ).ToArray();

            // An ST-code entry takes precedence over the regular block shape, and only the first
            // input and first output are kept for it, null when there are none.
            string stcode  = GetSTCode();
            if (stcode != null)
            {
                return CreateStructuredTextBlock( stcode, ins, outs );
            }

            return CreateBlock( ins, outs );
        }
        
        private Block CreateBlock( Input[] inputs, Output[] outputs )
        {
            // The instance name becomes the callee operand, carrying the block's documentation
            // text with no modifiers.
            var callee = CreateOperand(_inner.instanceName, false, edgeModifierType.none, storageModifierType.none, _inner.documentation);
            // EN and ENO detection ignores case on pin names, so an input named en also sets
            // hasEn.
            bool hasEn = inputs.Any(input => string.Equals(input.Pin.Name, "EN", StringComparison.InvariantCultureIgnoreCase));
            bool hasEno = outputs.Any(output => string.Equals(output.Pin.Name, "ENO", StringComparison.InvariantCultureIgnoreCase));
            return new Block(_inner.typeName, callee, GetCallType(), inputs, outputs, hasEn, hasEno);
        }

        private StructuredTextBlock CreateStructuredTextBlock( string code, Input[] inputs, Output[] outputs )
        {
            var inExec   = inputs.FirstOrDefault();
            var outExec  = outputs.FirstOrDefault();
            return new StructuredTextBlock( code, inExec, outExec );
        }

        private string GetSTCode()
        {
            // Inner text of the first addData entry whose name equals the ST-code key, or null
            // when addData, the entry or its content is missing.
            return _inner.addData?
                        .FirstOrDefault( data => data.name == ADD_DATA_STCODE )?.Any?.InnerText;
        }

        /// <summary>
        /// With no call-type entry this returns CallType.None; an unknown text returns
        /// default(CallType) from TryGetValue.
        /// </summary>
        private CallType GetCallType()
        {
            var callTypeText = _inner.addData?
                                        .FirstOrDefault(data => data.name == ADD_DATA_FBDCALLTYPE)?
                                        .Any?.InnerText;

            if (callTypeText == null)
            {
                return CallType.None;
            }
            CallType callType;
            _fbd_to_callTypes.TryGetValue(callTypeText, out callType);
            return callType;
        }

        public static string GetFBDCallType(CallType callType)
        {
            string callTypeText;
            // Returns null for a call type without text, such as CallType.None; Debug.Assert
            // reports this only in debug builds.
            _callType_to_fbdcallTypes.TryGetValue(callType, out callTypeText);
            Debug.Assert(callTypeText != null, $"Unknown call type {callType}");
            return callTypeText;
        }

        private Input CreateInput(int idx, string formalParameter, bool negated, edgeModifierType edge, storageModifierType storage)
        {
            // Builds the pin from the formal parameter and modifiers, then wraps the items
            // collected for this index, possibly an empty list, into a Sequence.
            var pin = new Pin(formalParameter, CreateModifier(negated, edge, storage));
            var seq = GetInputSequenceList(idx);
            var sequence = SequenceGenerator(
                                seq
                            );
            return new Input(pin, sequence);
        }

        private Output CreateOutput(string expression, string formalParameter, bool negated, edgeModifierType edge, storageModifierType storage, XmlElement documentation)
        {
            var pin = new Pin(formalParameter, CreateModifier(negated, edge, storage));
            OutVariable outVariable = null;
            // An output with no expression yields an Output whose variable is null; otherwise the
            // expression becomes an unmodified operand carrying the output's documentation.
            if (expression != null)
            {
                var operand = CreateOperand(expression, false, edgeModifierType.none, storageModifierType.none, documentation);
                outVariable = new OutVariable( operand );
            }
            return new Output(pin, outVariable);
        }

        private static IEnumerable<connectionPointIn> GetConnectionPointsIn(bodyFBDBlock b)
        {
            // Inputs come before in-out variables, matching the index order in CreateElement; a
            // missing array contributes nothing instead of throwing.
            var connectionPointsFromInVar = b.inputVariables?.Select(iv => iv.connectionPointIn)
                                            ?? Enumerable.Empty<connectionPointIn>();

            var connectionPointsFromInOutVar = b.inOutVariables?.Select(iov => iov.connectionPointIn)
                                               ?? Enumerable.Empty<connectionPointIn>();

            return connectionPointsFromInVar.Concat(connectionPointsFromInOutVar);
        }

        private static IEnumerable<connectionPointOut> GetConnectionPointsOut(bodyFBDBlock b)
        {
            // A null outputVariables array gives an empty sequence; the base constructor then
            // drops entries without an expression.
            return b.outputVariables?.Select(ov => ov.connectionPointOut)
                   ?? Enumerable.Empty<connectionPointOut>();
        }
    }
}
