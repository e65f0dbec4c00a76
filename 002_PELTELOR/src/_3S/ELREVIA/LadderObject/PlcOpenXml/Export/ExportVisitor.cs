/*
 * Writes a ladder model as a PLCopen XML LD body through an XmlWriter by walking it as a visitor.
 * The model visit writes the left power rail, each network not commented out, and then the right
 * power rail. Each element is looked up in the caller's localId map and written with connections
 * to the element that feeds it. That feeding element is found from two lockstep stacks that hold
 * the sequences being walked and the current position in each. Block inputs are visited before
 * their block, so their elements come earlier in the XML, and a parallel opening a network is
 * written only after that network's sequence.
 */
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Export
{
    /// <summary>
    /// The visitor writes XML as it walks and keeps its traversal state in fields, so calls from
    /// different exports must not interleave on one instance.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Class coupling is acceptable for visitors")]
    internal sealed class ExportVisitor : ILadderVisitor
    {
        /// <summary>
        /// Namespace given to the LD root. Elements started later with only a local name inherit it
        /// as the default namespace, while elements written with an empty namespace step out of it.
        /// </summary>
        const string Tc6Namespace = "http://www.plcopen.org/xml/tc6_0200";

        /// <summary>
        /// Dispatches this visitor to a child element, so the matching Visit overload runs for
        /// every nested visit.
        /// </summary>
        readonly ILadderVisitorService _lvs;
        /// <summary>
        /// Keyed both by ladder elements and by strings such as "Comment(id)". Every element and
        /// network key reached must be present, because the dictionary indexer throws on a missing
        /// key.
        /// </summary>
        readonly Dictionary<object, ulong> _localIds;
        readonly XmlWriter _writer;
        /// <summary>
        /// The innermost sequence sits at index 0, paired with the property it was entered with.
        /// Entry i here and entry i of _indexStack always describe the same sequence.
        /// </summary>
        readonly List<Tuple<Sequence, SequenceProp>> _sequenceStack = new List<Tuple<Sequence, SequenceProp>>();
        /// <summary>
        /// Position of the element being visited in each sequence on _sequenceStack. It is -1 only
        /// until that sequence's first element starts.
        /// </summary>
        readonly List<int> _indexStack = new List<int>();
        /// <summary>
        /// Parallel found at the very start of a network's top-level sequence. It is held until the
        /// network is finished and then written by HandleFirstParallel.
        /// </summary>
        ILadderElement? _pendingFirstParallel = null;
        /// <summary>
        /// One-shot property read by the next Visit(Sequence), which resets it to None.
        /// </summary>
        SequenceProp _nextSequenceProp = SequenceProp.None;

        public ExportVisitor(ILadderVisitorService lvs, Dictionary<object, ulong> localIds, XmlWriter writer)
        {
            ExceptionUtil.VerifyNotNull(lvs, nameof(lvs));
            ExceptionUtil.VerifyNotNull(localIds, nameof(localIds));
            ExceptionUtil.VerifyNotNull(writer, nameof(writer));

            _lvs = lvs;
            _localIds = localIds;
            _writer = writer;
        }

        /// <summary>
        /// Wraps the power rails and networks in one LD element. Networks with OutCommented set are
        /// skipped entirely, so none of their elements reach the XML.
        /// </summary>
        public Traversal Visit(LadderDataModel model)
        {
            _writer.WriteStartElement("LD", Tc6Namespace);

            _writer.WriteComment("ObjectVersion: LD2");

            WriteLeftPowerRail();

            foreach (var network in model.Networks.Where(n => !n.OutCommented))
            {
                _lvs.AcceptVisitor(this, network);
            }

            WriteRightPowerRail();

            _writer.WriteEndElement();
            return Traversal.Specific;
        }

        /// <summary>
        /// Writes the network's header elements (comment, a label only when non-empty, and the
        /// title) before its sequence.
        /// </summary>
        public Traversal Visit(Network network)
        {
            WriteComment(network);

            if (network.Label.Length > 0)
            {
                WriteLabel(network);
            }

            WriteTitle(network);

            _lvs.AcceptVisitor(this, network.Sequence);
            // Runs after the sequence so that every branch end a ParallelBranch tree points to has
            // already been written.
            HandleFirstParallel();

            return Traversal.Specific;
        }

        /// <summary>
        /// Pushes the sequence to the front of both stacks and updates the index before each child,
        /// so GetCurrentRefLocalIds always sees the live position. Both entries are popped
        /// afterwards, which restores the parent's view. Example: for elements [A, B], the index is
        /// 0 while A is visited and 1 while B is visited, so B connects to A.
        /// </summary>
        public Traversal Visit(Sequence seq)
        {
            _sequenceStack.Insert(0, Tuple.Create(seq, _nextSequenceProp));
            _indexStack.Insert(0, -1);
            // Reset right after being read so sequences nested deeper, such as parallel branches
            // inside a secondary input, start as None.
            _nextSequenceProp = SequenceProp.None;

            for (int i = 0; i < seq.Elements.Length; i++)
            {
                _indexStack[0] = i;
                _lvs.AcceptVisitor(this, seq.Elements[i]);
            }

            _indexStack.RemoveAt(0);
            _sequenceStack.RemoveAt(0);

            return Traversal.Specific;
        }

        /// <summary>
        /// Operands are written inside their owning element by WriteOperandElement, so visiting one
        /// directly is rejected.
        /// </summary>
        public Traversal Visit(Operand operand)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The contact connects to whatever feeds its position, as found by GetCurrentRefLocalIds.
        /// </summary>
        public Traversal Visit(Contact contact)
        {
            var refLocalId = _localIds[contact];
            var refLocalIds = GetCurrentRefLocalIds();

            WriteContact(refLocalId, contact.Operand, refLocalIds);

            return Traversal.Specific;
        }

        public Traversal Visit(Coil coil)
        {
            var refLocalId = _localIds[coil];
            var refLocalIds = GetCurrentRefLocalIds();

            WriteCoil(refLocalId, coil.Operand, refLocalIds);

            return Traversal.Specific;
        }

        /// <summary>
        /// Visits every input sequence before writing the block, then computes each pin's
        /// connection from what those inputs end with. Passing null code leaves out the ST code
        /// data.
        /// </summary>
        public Traversal Visit(Block block)
        {
            var localId = _localIds[block];

            for (int i = 0; i < block.Inputs.Length; i++)
            {
                // Set right before each input visit because Visit(Sequence) consumes it. Inputs
                // after the first are marked so an element at their start connects to the left
                // power rail rather than to the block's predecessor.
                _nextSequenceProp = i > 0 ? SequenceProp.SecondaryBlockInput : SequenceProp.None;
                _lvs.AcceptVisitor(this, block.Inputs[i].Sequence);
            }

            var refLocalIds = block.Inputs.Select(GetRefLocalIdsForBlockLikeInput).ToArray();

            WriteBlock(
                localId,
                block.BlockType,
                block.Instance,
                block.CallType,
                block.Inputs,
                refLocalIds,
                block.Outputs,
                null);

            return Traversal.Specific;
        }

        /// <summary>
        /// Written as a block of type EXECUTE with no instance, no call type, one input and one
        /// output, and its code attached as ST code data. The input sequence is entered with
        /// property None, so a leading element in it connects to what precedes the block.
        /// </summary>
        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            _lvs.AcceptVisitor(this, structuredTextBlock.Input.Sequence);

            var localId = _localIds[structuredTextBlock];
            var refLocalIds = GetRefLocalIdsForBlockLikeInput(structuredTextBlock.Input);

            WriteBlock(
                localId,
                "EXECUTE",
                Operand.Void,
                CallType.None,
                new[] { structuredTextBlock.Input },
                new[] { refLocalIds },
                new[] { structuredTextBlock.Output },
                structuredTextBlock.Code);

            return Traversal.Specific;
        }

        /// <summary>
        /// The label attribute comes from the jump target, and the negation flag becomes add data.
        /// </summary>
        public Traversal Visit(Jump jump)
        {
            var refLocalId = _localIds[jump];
            var refLocalIds = GetCurrentRefLocalIds();

            WriteJump(refLocalId, jump.Target, jump.Negation, refLocalIds);

            return Traversal.Default;
        }

        public Traversal Visit(Return ret)
        {
            var refLocalId = _localIds[ret];
            var refLocalIds = GetCurrentRefLocalIds();

            WriteReturn(refLocalId, ret.Negation, refLocalIds);

            return Traversal.Default;
        }

        /// <summary>
        /// In-variables have no incoming connection, so null is passed and no connectionPointIn is
        /// written.
        /// </summary>
        public Traversal Visit(InVariable inVariable)
        {
            var refLocalId = _localIds[inVariable];

            WriteInVariable(refLocalId, inVariable.Operand);

            return Traversal.Specific;
        }

        public Traversal Visit(OutVariable outVariable)
        {
            var refLocalId = _localIds[outVariable];
            var refLocalIds = GetCurrentRefLocalIds();

            WriteOutVariable(refLocalId, outVariable.Operand, refLocalIds);

            return Traversal.Specific;
        }

        /// <summary>
        /// Nothing is written here. The parallel is only recorded when it opens the top-level
        /// sequence, and Default is returned instead of Specific.
        /// </summary>
        public Traversal Visit(ParallelOpen parallelOpen)
        {
            VisitParallelIfFirstInTopLevelSequence(parallelOpen);

            return Traversal.Default;
        }

        public Traversal Visit(ParallelClosed parallelClosed)
        {
            VisitParallelIfFirstInTopLevelSequence(parallelClosed);

            return Traversal.Default;
        }

        /// <summary>
        /// Block pins are written by WriteBlock as input and output variables, so visiting one
        /// directly is rejected.
        /// </summary>
        public Traversal Visit(Input input)
        {
            throw new InvalidOperationException();
        }

        public Traversal Visit(Output output)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// A stack count of 1 means the network's own sequence is innermost, and index 0 means this
        /// element is its first.
        /// </summary>
        void VisitParallelIfFirstInTopLevelSequence(ILadderElement parallel)
        {
            if (_sequenceStack.Count == 1 && _indexStack[0] == 0)
            {
                _pendingFirstParallel = parallel;
            }
        }

        /// <summary>
        /// Writes the pending parallel as a ParallelBranch vendor element whose trees point at each
        /// branch end. It then clears the field so the next network starts without one.
        /// </summary>
        void HandleFirstParallel()
        {
            if (_pendingFirstParallel == null)
            {
                return;
            }

            Sequence[] branches;

            switch (_pendingFirstParallel)
            {
                case ParallelOpen parallelOpen:
                    branches = parallelOpen.Branches;
                    break;

                case ParallelClosed parallelClosed:
                    branches = parallelClosed.Branches;
                    break;

                default:
                    throw new InvalidOperationException("_pendingFirstParallel is neither a ParallelOpen nor a ParallelClosed.");
            }

            var branchTreeRefLocalIds = CollectBranchTreeRefLocalIds(branches);
            WriteParallelBranchVendorElement(_localIds[_pendingFirstParallel], branchTreeRefLocalIds);

            _pendingFirstParallel = null;
        }

        /// <summary>
        /// Gathers the references of each branch's last element, in branch order, into one flat
        /// list. When the last element yields nothing and the element before it is a
        /// ParallelClosed, that closed parallel's branch ends are used instead. Example: branches
        /// [A, B] and [C] give references to B and C. A nested ParallelClosed adds all of its own
        /// branch ends, so nesting is flattened.
        /// </summary>
        List<Tuple<ulong, string?>> CollectBranchTreeRefLocalIds(Sequence[] branches)
        {
            var branchTreeRefLocalIds = new List<Tuple<ulong, string?>>();

            foreach (var branch in branches)
            {
                var refLocalIds = GetRefLocalIds(branch.Elements.QuickLast());

                if (refLocalIds.Length == 0 && branch.Elements.Length >= 2)
                {
                    var beforeLast = branch.Elements[branch.Elements.Length - 2];
                    if (beforeLast is ParallelClosed)
                    {
                        refLocalIds = GetRefLocalIds(beforeLast);
                    }
                }

                foreach (var refLocalId in refLocalIds)
                {
                    branchTreeRefLocalIds.Add(refLocalId);
                }
            }

            return branchTreeRefLocalIds;
        }

        /// <summary>
        /// Walks from the innermost sequence outward to find the feeding element. At a position
        /// above 0 it is the previous sibling. At position 0 the walk moves to the enclosing
        /// sequence and uses the sibling before the enclosing element. The first element of a
        /// secondary block input stops the walk. Example: the first element of input 0 of a block
        /// at position 2 connects to the element at position 1.
        /// </summary>
        Tuple<ulong, string?>[] GetCurrentRefLocalIds()
        {
            for (int i = 0; i < _sequenceStack.Count; i++)
            {
                var seq = _sequenceStack[i].Item1;
                var nextSeqProp = _sequenceStack[i].Item2;
                var index = _indexStack[i];

                if (index == 0)
                {
                    if (nextSeqProp == SequenceProp.SecondaryBlockInput)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                var elem = seq.Elements[index - 1];
                return GetRefLocalIds(elem);
            }

            // When no sibling is found, the result is a single reference to localId 0, the left
            // power rail.
            return new[] { Tuple.Create<ulong, string?>(0, null) };
        }

        /// <summary>
        /// Returns the localIds an element offers to whatever follows it. Null gives none, and a
        /// ParallelClosed gives every branch end. A ParallelOpen follows the last element of its
        /// first branch. A block names its main output pin as the formal parameter when it has one.
        /// </summary>
        Tuple<ulong, string?>[] GetRefLocalIds(ILadderElement? element)
        {
            switch (element)
            {
                case null:
                    return Array.Empty<Tuple<ulong, string?>>(); // power rail
                case ParallelClosed parallelClosed:
                    return CollectBranchTreeRefLocalIds(parallelClosed.Branches).ToArray();
                case ParallelOpen parallelOpen:
                    var firstBranchLastElement = parallelOpen.Branches.QuickFirst().Elements.LastOrDefault();
                    if (firstBranchLastElement == null)
                    {
                        return Array.Empty<Tuple<ulong, string?>>();
                    }
                    return GetRefLocalIds(firstBranchLastElement);
                case Block block:
                    var mainOutputIndex = block.GetMainOutputIndex();
                    var formalParameter = mainOutputIndex != null ? block.Outputs[mainOutputIndex.Value].Pin.Name : null;
                    return new[] { Tuple.Create(_localIds[element], formalParameter) };
                default:
                    return new[] { Tuple.Create<ulong, string?>(_localIds[element], null) };
            }
        }

        /// <summary>
        /// Scans the input's sequence backwards and uses the first element that yields any
        /// references. If none does, GetCurrentRefLocalIds runs after the input sequence has been
        /// popped, so it points at the block's predecessor or at the left power rail.
        /// </summary>
        Tuple<ulong, string?>[] GetRefLocalIdsForBlockLikeInput(Input input)
        {
            for (int i = input.Sequence.Elements.Length - 1; i >= 0; i--)
            {
                var elem = input.Sequence.Elements[i];

                var refLocalIds = GetRefLocalIds(elem);
                if (refLocalIds.Length > 0)
                {
                    return refLocalIds;
                }
            }

            return GetCurrentRefLocalIds();
        }

        /// <summary>
        /// The left rail takes localId 0, the id that the fallback in GetCurrentRefLocalIds and the
        /// BranchInput of a parallel vendor element refer to.
        /// </summary>
        void WriteLeftPowerRail()
        {
            _writer.WriteStartElement("leftPowerRail");
            WriteLocalIdAttribute(0);

            WriteEmptyPosition();

            WriteConnectionPointOut();

            _writer.WriteEndElement();
        }

        void WriteRightPowerRail()
        {
            _writer.WriteStartElement("rightPowerRail");
            // int.MaxValue is widened to ulong for the right rail, which is written with an empty
            // connectionPointIn.
            WriteLocalIdAttribute(int.MaxValue);

            WriteEmptyPosition();

            WriteConnectionPointIn(Array.Empty<Tuple<ulong, string?>>());

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Written for every network, even with an empty comment, under the localId keyed
        /// "Comment(network.Id)".
        /// </summary>
        void WriteComment(Network network)
        {
            _writer.WriteStartElement("comment");

            var localId = _localIds[$"Comment({network.Id})"];
            WriteLocalIdAttribute(localId);

            _writer.WriteAttributeString("height", "0");
            _writer.WriteAttributeString("width", "0");

            WriteEmptyPosition();

            _writer.WriteStartElement("content");
            WriteXhtml(network.Comment);
            _writer.WriteEndElement();

            _writer.WriteEndElement();
        }

        /// <summary>
        /// The title is stored as a vendor element whose ElementType, written in the empty
        /// namespace, is networktitle.
        /// </summary>
        void WriteTitle(Network network)
        {
            _writer.WriteStartElement("vendorElement");
            var localId = _localIds[$"Title({network.Id})"];
            WriteLocalIdAttribute(localId);
            WriteEmptyPosition();
            _writer.WriteStartElement("alternativeText");
            WriteXhtml(network.Title);
            _writer.WriteEndElement();
            _writer.WriteStartElement("addData");
            _writer.WriteStartElement("data");
            _writer.WriteAttributeString("name", "http://www.3s-software.com/plcopenxml/fbdelementtype");
            _writer.WriteAttributeString("handleUnknown", "implementation");
            _writer.WriteElementString("ElementType", "", "networktitle");
            _writer.WriteEndElement(); // data
            _writer.WriteEndElement(); // addData
            _writer.WriteEndElement();
        }

        void WriteLabel(Network network)
        {
            _writer.WriteStartElement("label");
            var localId = _localIds[$"Label({network.Id})"];
            WriteLocalIdAttribute(localId);
            _writer.WriteAttributeString("label", network.Label);
            WriteEmptyPosition();
            _writer.WriteEndElement();
        }

        void WriteEmptyPosition()
        {
            _writer.WriteStartElement("position");
            _writer.WriteAttributeString("x", "0");
            _writer.WriteAttributeString("y", "0");
            _writer.WriteEndElement();
        }

        /// <summary>
        /// WriteString escapes markup, so the text is stored as character data inside the XHTML
        /// element and is not parsed as XHTML.
        /// </summary>
        void WriteXhtml(string xhtml)
        {
            _writer.WriteStartElement("xhtml", "http://www.w3.org/1999/xhtml");
            _writer.WriteString(xhtml);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one connection per reference, and formalParameter only when one is set. An empty
        /// sequence gives an empty connectionPointIn, as for the right rail.
        /// </summary>
        void WriteConnectionPointIn(IEnumerable<Tuple<ulong, string?>> refLocalIds)
        {
            _writer.WriteStartElement("connectionPointIn");

            foreach (var refLocalId in refLocalIds)
            {
                _writer.WriteStartElement("connection");
                _writer.WriteAttributeString("refLocalId", $"{refLocalId.Item1}");

                if (refLocalId.Item2 != null)
                {
                    _writer.WriteAttributeString("formalParameter", refLocalId.Item2);
                }

                _writer.WriteEndElement();
            }

            _writer.WriteEndElement();
        }

        /// <summary>
        /// The parameterless call from the left power rail writes formalParameter="none", while
        /// operand elements pass false.
        /// </summary>
        void WriteConnectionPointOut(bool writeFormalParameter = true)
        {
            _writer.WriteStartElement("connectionPointOut");

            if (writeFormalParameter)
            {
                _writer.WriteAttributeString("formalParameter", "none");
            }

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Used for block outputs. The expression child carries the expression of an out-variable
        /// attached to the pin.
        /// </summary>
        void WriteConnectionPointOut(string? expression)
        {
            _writer.WriteStartElement("connectionPointOut");

            if (expression != null)
            {
                _writer.WriteElementString("expression", expression);
            }

            _writer.WriteEndElement();
        }

        void WriteJump(ulong localId, string label, bool negation, Tuple<ulong, string?>[] refLocalIds)
        {
            WriteJumpLike(localId, "jump", label, negation, refLocalIds);
        }

        void WriteReturn(ulong localId, bool negation, Tuple<ulong, string?>[] refLocalIds)
        {
            WriteJumpLike(localId, "return", null, negation, refLocalIds);
        }

        /// <summary>
        /// Shared by jump and return. Only a jump has a label, and negation becomes add data named
        /// after the element, for example ending in "jump_negation".
        /// </summary>
        void WriteJumpLike(ulong localId, string elementName, string? label, bool negation, Tuple<ulong, string?>[] refLocalIds)
        {
            _writer.WriteStartElement(elementName);

            WriteLocalIdAttribute(localId);


            if (label != null)
            {
                _writer.WriteAttributeString("label", label);
            }

            WriteEmptyPosition();

            WriteConnectionPointIn(refLocalIds);

            if (negation)
            {
                _writer.WriteStartElement("addData");
                _writer.WriteStartElement("data");
                _writer.WriteAttributeString("name", $"http://www.3s-software.com/plcopenxml/{elementName}_negation");
                _writer.WriteAttributeString("handleUnknown", "implementation");
                _writer.WriteElementString("negated", "", "true");
                _writer.WriteEndElement(); // data
                _writer.WriteEndElement(); // addData
            }

            _writer.WriteEndElement();
        }

        void WriteCoil(ulong localId, Operand operand, Tuple<ulong, string?>[] refLocalIds)
        {
            WriteOperandElement("coil", "variable", localId, operand, refLocalIds);
        }

        void WriteContact(ulong localId, Operand operand, Tuple<ulong, string?>[] refLocalIds)
        {
            WriteOperandElement("contact", "variable", localId, operand, refLocalIds);
        }

        void WriteInVariable(ulong localId, Operand operand)
        {
            WriteOperandElement("inVariable", "expression", localId, operand, null);
        }

        void WriteOutVariable(ulong localId, Operand operand, Tuple<ulong, string?>[]? refLocalIds)
        {
            WriteOperandElement("outVariable", "expression", localId, operand, refLocalIds);
        }

        /// <summary>
        /// XmlWriter needs attributes before child content, so modifiers are written before
        /// position. After that come an optional connectionPointIn (omitted when refLocalIds is
        /// null), connectionPointOut, optional documentation, and the operand expression. The
        /// expression sits under "variable" for contacts and coils and under "expression" for in-
        /// and out-variables.
        /// </summary>
        void WriteOperandElement(string elementName, string expressionElementName, ulong localId, Operand operand, Tuple<ulong, string?>[]? refLocalIds)
        {
            _writer.WriteStartElement(elementName);
            {
                WriteLocalIdAttribute(localId);
                WriteModifierAttributes(operand.Modifier);

                WriteEmptyPosition();

                if (refLocalIds != null)
                {
                    WriteConnectionPointIn(refLocalIds);
                }

                WriteConnectionPointOut(writeFormalParameter: false);

                WriteDocumentation(operand.Comment);

                _writer.WriteElementString(expressionElementName, operand.Expression);
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Inputs are written in pin order, each connected through the refLocalIds entry at the
        /// same index, so refLocalIds needs at least as many entries as there are inputs. Outputs
        /// carry any attached out-variable. An addData element is written only when code or a call
        /// type is present.
        /// </summary>
        void WriteBlock(
            ulong localId, 
            string typeName, 
            Operand instance,
            CallType callType,
            IReadOnlyList<Input> inputs,
            IReadOnlyList<Tuple<ulong, string?>[]> refLocalIds, 
            IReadOnlyList<Output> outputs,
            string? code)
        {
            _writer.WriteStartElement("block");
            {
                WriteLocalIdAttribute(localId);

                _writer.WriteAttributeString("typeName", typeName);

                if (instance.Expression.Length > 0)
                {
                    _writer.WriteAttributeString("instanceName", instance.Expression);
                }

                WriteEmptyPosition();

                WriteDocumentation(instance.Comment);

                _writer.WriteStartElement("inputVariables");
                for (int i = 0; i < inputs.Count; i++)
                {
                    WriteInput(i, inputs[i].Pin.Name, inputs[i].Pin.Modifier, refLocalIds[i]);
                }
                _writer.WriteEndElement();

                _writer.WriteElementString("inOutVariables", "");

                _writer.WriteStartElement("outputVariables");
                for (int i = 0; i < outputs.Count; i++)
                {
                    WriteOutput(i, outputs[i].Pin.Name, outputs[i].Pin.Modifier, outputs[i].OutVariable?.Operand);
                }
                _writer.WriteEndElement();

                // Records whether addData was opened so it is closed exactly once, after both
                // optional data entries.
                bool nextIsAddData = false;

                if (code != null ||
                    callType != CallType.None)
                {
                    _writer.WriteStartElement("addData");
                    nextIsAddData = true;
                }

                if (code != null)
                {
                    _writer.WriteStartElement("data");
                    _writer.WriteAttributeString("name", PoxBlock.ADD_DATA_STCODE);
                    _writer.WriteAttributeString("handleUnknown", "implementation");
                    _writer.WriteElementString("STCode", "", code);
                    _writer.WriteEndElement();
                }

                if (callType != CallType.None)
                {
                    var callTypeStr = PoxBlock.GetFBDCallType(callType);

                    _writer.WriteStartElement("data");
                    _writer.WriteAttributeString("name", PoxBlock.ADD_DATA_FBDCALLTYPE);
                    _writer.WriteAttributeString("handleUnknown", "implementation");
                    _writer.WriteElementString("CallType", "", callTypeStr);
                    _writer.WriteEndElement();
                }


                if (nextIsAddData)
                {
                    _writer.WriteEndElement();
                }
            }
            _writer.WriteEndElement();
        }

        void WriteInput(int index, string formalParameter, Modifier modifier, Tuple<ulong, string?>[] refLocalIds)
        {
            _writer.WriteStartElement("variable");
            _writer.WriteAttributeString("formalParameter", formalParameter);

            WriteModifierAttributes(modifier);

            WriteConnectionPointIn(refLocalIds);

            _writer.WriteEndElement();
        }

        /// <summary>
        /// The pin's own modifiers are merged with those of an attached operand. Without an
        /// operand, only the pin modifiers apply and no expression or documentation is written.
        /// </summary>
        void WriteOutput(int index, string formalParameter, Modifier modifier, Operand? operand)
        {
            _writer.WriteStartElement("variable");
            _writer.WriteAttributeString("formalParameter", formalParameter);

            var combinedModifier = CombineModifiers(modifier, operand?.Modifier ?? Modifier.None);
            WriteModifierAttributes(combinedModifier);

            WriteConnectionPointOut(operand?.Expression);

            WriteDocumentation(operand?.Comment);

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Every reference becomes its own Tree, while BranchInput always connects to localId 0,
        /// the left rail.
        /// </summary>
        void WriteParallelBranchVendorElement(ulong localId, IEnumerable<Tuple<ulong, string?>> branchTreeRefLocalIds)
        {
            _writer.WriteStartElement("vendorElement");

            WriteLocalIdAttribute(localId);

            WriteEmptyPosition();

            _writer.WriteStartElement("alternativeText");
            WriteXhtml("ParallelBranch");
            _writer.WriteEndElement();

            _writer.WriteStartElement("addData");
            _writer.WriteStartElement("data");
            _writer.WriteAttributeString("name", "http://www.3s-software.com/plcopenxml/ldparallelbranch");
            _writer.WriteAttributeString("handleUnknown", "implementation");

            _writer.WriteStartElement("ParallelBranch", ""); // with att xmlns=""
            _writer.WriteAttributeString("mode", "sce");

            _writer.WriteStartElement("BranchInput");
            WriteConnectionPointIn(new[] {
                Tuple.Create<ulong, string?>(0, null)
            });
            _writer.WriteEndElement(); // BranchInput

            _writer.WriteStartElement("BranchTrees"); // with att xmlns=""

            foreach (var refLocalId in branchTreeRefLocalIds)
            {
                _writer.WriteStartElement("Tree");
                WriteConnectionPointIn(new[] { refLocalId });
                _writer.WriteEndElement(); // Tree
            }

            _writer.WriteEndElement(); // BranchTrees

            _writer.WriteEndElement(); // ParallelBranch
            _writer.WriteEndElement(); // data
            _writer.WriteEndElement(); // addData
            _writer.WriteEndElement(); // vendorElement
        }

        /// <summary>
        /// A null or empty comment writes no documentation element.
        /// </summary>
        void WriteDocumentation(string? comment)
        {
            if (string.IsNullOrEmpty(comment))
            {
                return;
            }

            _writer.WriteStartElement("documentation");

            WriteXhtml(comment);

            _writer.WriteEndElement();
        }

        void WriteLocalIdAttribute(ulong localId)
        {
            _writer.WriteAttributeString("localId", $"{localId}");
        }

        /// <summary>
        /// Negation is written only when set, and storage and edge only for values other than None.
        /// Any other enum value throws.
        /// </summary>
        void WriteModifierAttributes(Modifier modifier)
        {
            if (modifier.Negation)
            {
                _writer.WriteAttributeString("negated", "true");
            }

            switch (modifier.Storage)
            {
                case Storage.Set:
                    _writer.WriteAttributeString("storage", "set");
                    break;
                
                case Storage.Reset:
                    _writer.WriteAttributeString("storage", "reset");
                    break;

                case Storage.None:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(modifier));
            }

            switch (modifier.Edge)
            {
                case Edge.Rising:
                    _writer.WriteAttributeString("edge", "rising");
                    break;

                case Edge.Falling:
                    _writer.WriteAttributeString("edge", "falling");
                    break;

                case Edge.None:
                    break; // do nothing

                default:
                    throw new ArgumentOutOfRangeException(nameof(modifier));
            }
        }

        /// <summary>
        /// Negation uses XOR, so two negations cancel: a negated pin with a negated operand ends up
        /// not negated. When both sides differ, rising wins over falling and set wins over reset: a
        /// rising pin with a falling operand gives rising.
        /// </summary>
        static Modifier CombineModifiers(Modifier modifier1, Modifier modifier2)
        {
            var negation = modifier1.Negation ^ modifier2.Negation;
            var rising = modifier1.Edge == Edge.Rising || modifier2.Edge == Edge.Rising;
            var falling = modifier1.Edge == Edge.Falling || modifier2.Edge == Edge.Falling;
            var set = modifier1.Storage == Storage.Set || modifier2.Storage == Storage.Set;
            var reset = modifier1.Storage == Storage.Reset || modifier2.Storage == Storage.Reset;

            Edge edge = Edge.None;
            if (rising)
            {
                edge = Edge.Rising;
            }
            else if (falling)
            {
                edge = Edge.Falling;
            }

            Storage storage = Storage.None;
            if (set)
            {
                storage = Storage.Set;
            }
            else if (reset)
            {
                storage = Storage.Reset;
            }

            return new Modifier(negation, edge, storage);
        }

        /// <summary>
        /// Property a sequence is entered with. SecondaryBlockInput marks input sequences after a
        /// block's first and stops GetCurrentRefLocalIds from looking past them.
        /// </summary>
        enum SequenceProp
        {
            None,
            SecondaryBlockInput
        }
    }
}
