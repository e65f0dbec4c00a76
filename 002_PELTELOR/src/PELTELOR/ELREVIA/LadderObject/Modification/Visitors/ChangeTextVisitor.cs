/*
 * Replaces one piece of text in a ladder model: a network title, comment or label, an operand
 * expression or comment, a jump target, a block type or structured-text code. The text is either
 * replaced wholesale or spliced over a character range. The visitor derives from
 * ModificationVisitorBase and overrides a pre-check, a path filter and one PerformOperation per
 * model type. Each supported overload builds a new object from the old one's values, with only the
 * targeted text changed. Changing a block type also looks up a prototype block and remaps the old
 * inputs and outputs onto its pins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class ChangeTextVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// The text to write. It becomes the whole value, or it is inserted at _partOffset when
        /// _replacePart is set.
        /// </summary>
        private readonly string _newText;
        /// <summary>
        /// When true, only the range of _partLength characters starting at _partOffset is replaced.
        /// The rest of the old text is kept.
        /// </summary>
        private readonly bool _replacePart;
        /// <summary>
        /// Read only when _replacePart is true. ReplaceText hands it to String.Remove and
        /// String.Insert, which throw for negative or out-of-range values, so the default -1 only
        /// works with whole-text replacement.
        /// </summary>
        private readonly int _partOffset;
        private readonly int _partLength;
        /// <summary>
        /// Passed to the symbol lookup when a block type changes, so the prototype is resolved for
        /// this locus.
        /// </summary>
        private readonly ILocus _locus;

        public ChangeTextVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, string newText, ILadderVisitorService lvs, ILocus locus,
            bool dryRun, bool replacePart = false, int partOffset = -1, int partLength = -1)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            _newText = newText;
            _locus = locus;
            _replacePart = replacePart;
            _partOffset = partOffset;
            _partLength = partLength;
        }

        /// <summary>
        /// Accepts only a text part that fits the target's kind. The network test comes first, so a
        /// network target with an operand or block part returns false. Element targets other than
        /// Jump, Block and StructuredTextBlock are always rejected.
        /// </summary>
        protected override Boolean CheckBeforeTraversal()
        {
            if (TargetNetwork != null)
                return _targetPart == LadderPathPart.NetworkTitle
                    || _targetPart == LadderPathPart.NetworkComment
                    || _targetPart == LadderPathPart.NetworkLabel;

            if (TargetOperand != null)
                return _targetPart == LadderPathPart.OperandExpression
                    || _targetPart == LadderPathPart.OperandComment;

            if (TargetElement is Jump)
                return _targetPart == LadderPathPart.JumpTarget;

            if (TargetElement is Block)
                return _targetPart == LadderPathPart.BlockType;

            if (TargetElement is StructuredTextBlock)
                return _targetPart == LadderPathPart.BlockSTCode;

            return false;
        }

        /// <summary>
        /// Only the object at exactly the target path is rebuilt. Every other visited object is
        /// left as it is.
        /// </summary>
        protected override Boolean ShouldPerformOperation(ILadderPath path, Object obj)
        {
            return path.Equals(_targetPath);
        }

        [ExcludeFromCodeCoverage]
        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            // not relevant here
            return null;
        }

        /// <summary>
        /// Builds a new Network that keeps Id, OutCommented and Sequence and changes one of title,
        /// comment or label. For example, title "Motor start" with offset 6, length 5 and text
        /// "stop" becomes "Motor stop".
        /// </summary>
        protected override Network PerformOperation(Network existingNetwork)
        {
            switch (_targetPart)
            {
                case LadderPathPart.NetworkTitle:
                    var newTitle = _replacePart
                        ? ReplaceText(existingNetwork.Title, _newText, _partOffset, _partLength)
                        : _newText;
                    return new Network(existingNetwork.Id, newTitle, existingNetwork.Comment, existingNetwork.Label, existingNetwork.OutCommented, existingNetwork.Sequence);
                case LadderPathPart.NetworkComment:
                    var newComment = _replacePart
                        ? ReplaceText(existingNetwork.Comment, _newText, _partOffset, _partLength)
                        : _newText;
                    return new Network(existingNetwork.Id, existingNetwork.Title, newComment, existingNetwork.Label, existingNetwork.OutCommented, existingNetwork.Sequence);
                default:
                    // CheckBeforeTraversal allows only three network parts, so the default branch
                    // handles the label.
                    Debug.Assert(_targetPart == LadderPathPart.NetworkLabel);
                    var newLabel = _replacePart
                        ? ReplaceText(existingNetwork.Label, _newText, _partOffset, _partLength)
                        : _newText;
                    return new Network(existingNetwork.Id, existingNetwork.Title, existingNetwork.Comment, newLabel, existingNetwork.OutCommented, existingNetwork.Sequence);
            }
        }

        [ExcludeFromCodeCoverage]
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Contact existingContact)
        {
            return null; // should not happen
        }
        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Coil existingCoil)
        {
            return null; // should not happen
        }

        /// <summary>
        /// Changing a block type means rebuilding the block from the prototype of the new type. The
        /// pins are then refilled from the old block's inputs and outputs, so existing wiring
        /// survives where pin names or positions match.
        /// </summary>
        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            var newBlockType = _replacePart
                ? ReplaceText(existingBlock.BlockType, _newText, _partOffset, _partLength)
                : _newText;

            // The prototype supplies the final BlockType and CallType and the pin layout that the
            // mapping helpers follow.
            var prototypeBlock = LadderServices.SymbolInformation.GetPrototypeBlock(newBlockType, _locus);

            var newInputs = MapBlockInputs(prototypeBlock, existingBlock);

            var eno = existingBlock.Eno || (newInputs.Item2 && existingBlock.En == false);

            // The output mapping gets the ENO flag so that it can put an ENO pin first when the
            // flag is set.
            var newOutputs = MapBlockOutputs(prototypeBlock, existingBlock, eno);

            // use the exsiting instance name as long as possible
            // if both block instance existsts
            Operand newInstanceName;
            // An old instance such as "Timer1" is kept only when both the old block and the new
            // type have a non-empty instance expression. Otherwise, for example when changing to a
            // type whose prototype has no instance, the prototype's instance is used.
            if (!String.IsNullOrEmpty(prototypeBlock.Instance.Expression) && !String.IsNullOrEmpty(existingBlock.Instance.Expression))
                newInstanceName = existingBlock.Instance;
            else
                newInstanceName = prototypeBlock.Instance;

            // copy the prototyped block and replace the instance name, inputs, outputs and eno
            // unfortunately this is necessary, since the block is an object tree, which we can't change on the fly
            var newBlock = new Block(
                prototypeBlock.BlockType,
                newInstanceName,
                prototypeBlock.CallType,
                newInputs.Item1,
                newOutputs.Item1,
                newInputs.Item2,
                newOutputs.Item2);
            return newBlock;
        }

        /// <summary>
        /// Only the code changes. The Input and Output of the structured-text block are passed on
        /// unchanged.
        /// </summary>
        protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            return new StructuredTextBlock(_replacePart
                ? ReplaceText(existingStructuredTextBlock.Code, _newText, _partOffset, _partLength)
                : _newText,
                existingStructuredTextBlock.Input, existingStructuredTextBlock.Output);
        }

        /// <summary>
        /// The jump's Negation flag is kept, and only its target text is changed.
        /// </summary>
        protected override ILadderElement PerformOperation(Jump existingJump)
        {
            return new Jump(_replacePart
                ? ReplaceText(existingJump.Target, _newText, _partOffset, _partLength)
                : _newText,
                existingJump.Negation);
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Return existingReturn)
        {
            return null; // should not happen
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(InVariable existingInVariable)
        {
            return null; // should not happen
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
        {
            return null; // should not happen
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
        {
            return null; // should not happen
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
        {
            return null; // should not happen
        }

        /// <summary>
        /// The Modifier is always kept. CheckBeforeTraversal leaves only expression or comment as
        /// the part to change here.
        /// </summary>
        protected override Operand PerformOperation(Operand existingOperand)
        {
            if (_targetPart == LadderPathPart.OperandExpression)
            {
                var newExpression = _replacePart
                    ? ReplaceText(existingOperand.Expression, _newText, _partOffset, _partLength)
                    : _newText;
                return new Operand(newExpression, existingOperand.Comment, existingOperand.Modifier);
            }
            else
            {
                Debug.Assert(_targetPart == LadderPathPart.OperandComment);
                var newComment = _replacePart
                    ? ReplaceText(existingOperand.Comment, _newText, _partOffset, _partLength)
                    : _newText;
                return new Operand(existingOperand.Expression, newComment, existingOperand.Modifier);
            }
        }

        [ExcludeFromCodeCoverage]
        protected override Input PerformOperation(Input existingInput)
        {
            return null; // should not happen
        }

        [ExcludeFromCodeCoverage]
        protected override Output PerformOperation(Output existingOutput)
        {
            return null; // should not happen
        }

        /// <summary>
        /// Named mapping is used when every prototype input has a non-empty pin name, which also
        /// holds when the prototype has no inputs. A single unnamed pin sends the whole block to
        /// positional mapping.
        /// </summary>
        private Tuple<Input[], Boolean> MapBlockInputs(Block prototypeBlock, Block existingBlock)
        {
            if (prototypeBlock.Inputs.All(input => input.Pin.Name.Length > 0))
            {
                return MapNamedBlockInputs(prototypeBlock, existingBlock);
            }
            else
            {
                return MapUnnamedBlockInputs(prototypeBlock, existingBlock);
            }
        }

        /// <summary>
        /// Maps inputs by name. If the old block has EN, an EN pin comes first and takes the main
        /// input's modifier and sequence. That main input is then dropped from the pool so no
        /// parameter can reuse it. Each prototype parameter then takes the old input of the same
        /// name.
        /// </summary>
        private Tuple<Input[], Boolean> MapNamedBlockInputs(Block prototypeBlock, Block existingBlock)
        {
            var mainInputIndex = existingBlock.GetMainInputIndex();
            var mainInput = mainInputIndex != null ? existingBlock.Inputs[mainInputIndex.Value] : null;
            var mainSequence = mainInput?.Sequence ?? Sequence.Void;

            var existingInputs = new List<Input>(existingBlock.Inputs.ToArray());
            var newInputs = new List<Input>();

            var en = existingBlock.En;
            if (en)
            {
                // The wiring of the old main input moves to EN, so whatever drove the block keeps
                // driving its enable input.
                var enInput = new Input(new Pin("EN", mainInput?.Pin?.Modifier ?? Modifier.None), mainSequence);
                newInputs.Add(enInput);

                existingInputs.Remove(mainInput);
            }

            var prototypeInputNames = prototypeBlock.GetInputParameterNames();
            for (int i = 0; i < prototypeInputNames.Length; i++)
            {
                var prototypeInputPinName = prototypeInputNames[i];

                // Names match without regard to case, so "in1" finds "IN1". SingleOrDefault throws
                // if two remaining old inputs share a name ignoring case.
                var existingInput = existingInputs.SingleOrDefault(input =>
                    String.Equals(input.Pin.Name, prototypeInputPinName, StringComparison.InvariantCultureIgnoreCase));

                // if not found, use the main input
                if (existingInput == null)
                {
                    // When the block has no EN, the main input is still in the pool. The first
                    // parameter with no name match takes it, and the Remove below stops later
                    // parameters from taking it again.
                    if (existingInputs.Contains(mainInput))
                        existingInput = mainInput;
                }

                var modifier = existingInput?.Pin?.Modifier ?? Modifier.None;
                var pin = new Pin(prototypeInputPinName, modifier);

                var sequence = existingInput?.Sequence ?? Sequence.Void;
                // A missing or empty sequence is filled from the prototype's input at the same
                // index. It is not filled when it equals the main sequence, so a value that came
                // from the main input is kept.
                if (sequence.IsEmpty() && sequence != mainSequence)
                {
                    // NOTE: only apply the prototype sequence if the current sequence is not the main sequence
                    sequence = prototypeBlock.Inputs[i]?.Sequence ?? Sequence.Void;
                }

                // finally create the input
                var input = new Input(pin, sequence);
                newInputs.Add(input);

                // Taking each matched input out of the pool stops one old input from feeding two
                // new pins. When nothing matched, existingInput is null and Remove changes
                // nothing.
                existingInputs.Remove(existingInput);
            }
            return new Tuple<Input[], Boolean>(newInputs.ToArray(), en);
        }

        /// <summary>
        /// Maps inputs by position. Each prototype pin takes the first old input still in the pool,
        /// after EN has claimed the main input if present. Names come from the prototype, while
        /// modifier and sequence come from the old input.
        /// </summary>
        private Tuple<Input[], Boolean> MapUnnamedBlockInputs(Block prototypeBlock, Block existingBlock)
        {
            var mainInputIndex = existingBlock.GetMainInputIndex();
            var mainInput = mainInputIndex != null ? existingBlock.Inputs[mainInputIndex.Value] : null;
            var mainSequence = mainInput?.Sequence ?? Sequence.Void;

            var existingInputs = new List<Input>(existingBlock.Inputs.ToArray());
            var newInputs = new List<Input>();

            var en = existingBlock.En;
            if (en)
            {
                var enInput = new Input(new Pin("EN", mainInput?.Pin?.Modifier ?? Modifier.None), mainSequence);
                newInputs.Add(enInput);

                existingInputs.Remove(mainInput);
            }

            for (int i = 0; i < prototypeBlock.Inputs.Length; i++)
            {
                var prototypeInputPin = prototypeBlock.Inputs[i].Pin;

                // NOTE: since there might be more prorotype inputs then existing,
                // we need to take any extra inputs for the remainder of the prototype inputs
                // e.g. prototype definied 3 inputs, while the existing has only 2,
                //      so we need to take extra inputs for the 2 last and add them to the third created from the prototype
                var existingInput = existingInputs.FirstOrDefault();

                // if not found, use the main input
                if (existingInput == null)
                {
                    if (existingInputs.Contains(mainInput))
                        existingInput = mainInput;
                }

                var modifier = existingInput?.Pin?.Modifier ?? Modifier.None;
                var pin = new Pin(prototypeInputPin.Name, modifier);

                var sequence = existingInput?.Sequence ?? Sequence.Void;
                if (sequence.IsEmpty() && sequence != mainSequence)
                {
                    // NOTE: only apply the prototype sequence if the current sequence is not the main sequence
                    sequence = prototypeBlock.Inputs[i]?.Sequence ?? Sequence.Void;
                }

                // finally create the input
                var input = new Input(pin, sequence);
                newInputs.Add(input);

                existingInputs.Remove(existingInput);
            }
            return new Tuple<Input[], Boolean>(newInputs.ToArray(), en);
        }

        /// <summary>
        /// Same choice as for inputs. Named mapping is used only if every prototype output has a
        /// non-empty pin name.
        /// </summary>
        private Tuple<Output[], Boolean> MapBlockOutputs(Block prototypeBlock, Block existingBlock, Boolean eno)
        {
            if (prototypeBlock.Outputs.All(output => output.Pin.Name.Length > 0))
            {
                return MapNamedBlockOutputs(prototypeBlock, existingBlock, eno);
            }
            else
            {
                return MapUnnamedBlockOutputs(prototypeBlock, existingBlock, eno);
            }
        }

        /// <summary>
        /// Maps outputs by name. An ENO output with no variable comes first and takes the main
        /// output's modifier, and the main output leaves the pool. Unmatched names fall back to the
        /// main output while it is still in the pool.
        /// </summary>
        private Tuple<Output[], Boolean> MapNamedBlockOutputs(Block prototypeBlock, Block existingBlock, Boolean eno)
        {
            var mainOutputIndex = existingBlock.GetMainOutputIndex();
            var mainOutput = mainOutputIndex != null ? existingBlock.Outputs[mainOutputIndex.Value] : null;

            var existingOutputs = new List<Output>(existingBlock.Outputs.ToArray());
            var newOutputs = new List<Output>();

            if (eno)
            {
                var enoOutput = new Output(new Pin("ENO", mainOutput?.Pin?.Modifier ?? Modifier.None), null);
                newOutputs.Add(enoOutput);

                existingOutputs.Remove(mainOutput);
            }

            var prototypeOutputNames = prototypeBlock.GetOutputParameterNames(false);
            for (int i = 0; i < prototypeOutputNames.Length; i++)
            {
                var prototypeOutputPinName = prototypeOutputNames[i];

                var existingOutput = existingOutputs.SingleOrDefault(output =>
                    String.Equals(output.Pin.Name, prototypeOutputPinName, StringComparison.InvariantCultureIgnoreCase));

                // if not found, use the main output
                if (existingOutput == null)
                {
                    if (existingOutputs.Contains(mainOutput))
                        existingOutput = mainOutput;
                }

                var modifier = existingOutput?.Pin?.Modifier ?? Modifier.None;
                var pin = new Pin(prototypeOutputPinName, modifier);
                // The first output added carries no variable. That is ENO when present, otherwise
                // the first prototype output. Later outputs keep the old variable, or get a new
                // one with Operand.Void when there is no old output or it had no variable.
                var outVariable = newOutputs.Count == 0
                    ? null
                    : existingOutput != null
                        ? (existingOutput.OutVariable ?? new OutVariable(Operand.Void))
                        : new OutVariable(Operand.Void);

                var output = new Output(pin, outVariable);
                newOutputs.Add(output);

                existingOutputs.Remove(existingOutput);
            }

            return new Tuple<Output[], Boolean>(newOutputs.ToArray(), eno);
        }

        /// <summary>
        /// Maps outputs by position, with empty pin names. The main output is not removed here,
        /// because outputs are matched by index rather than from a pool.
        /// </summary>
        private Tuple<Output[], Boolean> MapUnnamedBlockOutputs(Block prototypeBlock, Block existingBlock, Boolean eno)
        {
            // functions (also in Elrevia) only use ENO, arrays with index 1, but functionblocks have unnamed outputs
            var newOutputs = new List<Output>();

            var mainOutputIndex = existingBlock.GetMainOutputIndex();
            var mainOutput = mainOutputIndex != null ? existingBlock.Outputs[mainOutputIndex.Value] : null;

            if (eno)
            {
                var enoOutput = new Output(new Pin("ENO", mainOutput?.Pin?.Modifier ?? Modifier.None), null);
                newOutputs.Add(enoOutput);
            }

            for (int i = 0; i < prototypeBlock.Outputs.Length; i++)
            {
                // Unnamed outputs are matched by position only, among the old outputs without the
                // old ENO (the first output of a block with ENO).
                var existingOutput = existingBlock.Outputs.Skip(existingBlock.Eno ? 1 : 0).ElementAtOrDefault(i);

                var modifier = existingOutput?.Pin?.Modifier ?? Modifier.None;
                var pin = new Pin(String.Empty, modifier);

                // Without ENO the first new output carries no variable. For example, an old block
                // with outputs [ENO, Q1, Q2] and a new block with ENO and two prototype outputs
                // gives [ENO, Q1 with its variable, Q2 with its variable].
                var outVariable = !eno && i == 0
                    ? null
                    : existingOutput != null
                        ? (existingOutput.OutVariable ?? new OutVariable(Operand.Void))
                        : new OutVariable(Operand.Void);

                // forge an output
                var output = new Output(pin, outVariable);
                newOutputs.Add(output);
            }

            return new Tuple<Output[], Boolean>(newOutputs.ToArray(), eno);
        }

        /// <summary>
        /// Removes partLength characters at partOffset and then inserts newText at that same
        /// offset. For example, "Motor start" with offset 6 and length 5 plus "stop" gives "Motor
        /// stop". A null oldText or a range beyond its length throws.
        /// </summary>
        private static string ReplaceText(string oldText, string newText, Int32 partOffset, Int32 partLength)
        {
            return oldText.Remove(partOffset, partLength).Insert(partOffset, newText);
        }
    }
}
