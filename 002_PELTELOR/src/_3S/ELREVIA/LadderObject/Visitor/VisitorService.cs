/*
 * Walks a ladder model depth first and reports each node to a client visitor, and the client's
 * answer decides whether that node's children are visited. Each AcceptVisitor overload stores the
 * client in _client and starts at the given node. Every Visit overload first calls the matching
 * client Visit, then on Traversal.Default goes down into the children. It reaches elements through
 * Visitor.Accept with this service as the visitor, so element dispatch returns into these
 * overloads. A Stop from any node ends the sibling loops and is returned up through every caller,
 * while any other non-Default value only skips that node's children.
 */
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    /// <summary>
    /// The class is both the service that callers start a walk with and the visitor handed to each
    /// element, so element Accept calls route back into its Visit overloads.
    /// </summary>
    [ElreVia.Core.Components.TypeGuid("{BB50EA52-095C-4EA0-A194-40A176CEEF9F}")]
    public class VisitorService : ILadderVisitorService, ILadderVisitor
    {
        /// <summary>
        /// The client whose Visit methods are consulted at every node. Each AcceptVisitor call sets
        /// it and it stays set afterwards, so one instance serves one walk at a time, and a second
        /// AcceptVisitor during a walk replaces the client for the rest of it.
        /// </summary>
        private ILadderVisitor _client;

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, LadderDataModel model)
        {
            // The client must be stored before the walk starts, since every Visit overload reads
            // _client; with a null client the first node visited throws.
            _client = visitor;
            Visit(model);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, Network network)
        {
            _client = visitor;
            Visit(network);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, Sequence sequence)
        {
            _client = visitor;
            Visit(sequence);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, ILadderElement element)
        {
            _client = visitor;
            // Visitor.Accept looks up the element's exact runtime type in its table and throws
            // InvalidOperationException for any type not listed there.
            Visitor.Accept(element, this);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, Operand operand)
        {
            _client = visitor;
            Visitor.Accept(operand, this);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, Input input)
        {
            _client = visitor;
            Visitor.Accept(input, this);
        }

        /// <inheritdoc/>
        public void AcceptVisitor(ILadderVisitor visitor, Output output)
        {
            _client = visitor;
            Visitor.Accept(output, this);
        }

        /// <inheritdoc/>
        public Traversal Visit(LadderDataModel model)
        {
            ExceptionUtil.VerifyNotNull(model, nameof(model));
            // The client sees the model before any network. Stop ends the walk at once, Default
            // walks the networks, and any other value returns without visiting them.
            Traversal traversal = _client.Visit(model);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                foreach (var network in model.Networks)
                {
                    // Networks are visited in order, and the result of the last one visited is
                    // returned. A model with no networks returns the client's Default, and a Stop
                    // from the second of three networks leaves the third unvisited and is
                    // returned.
                    traversal = Visit(network);
                    if (traversal == Traversal.Stop)
                    {
                        break;
                    }
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Network network)
        {
            ExceptionUtil.VerifyNotNull(network, nameof(network));
            Traversal traversal = _client.Visit(network);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                traversal = Visitor.Accept(network.Sequence, this);
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Sequence seq)
        {
            ExceptionUtil.VerifyNotNull(seq, nameof(seq));
            Traversal traversal = _client.Visit(seq);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                foreach (var element in seq.Elements)
                {
                    // Elements are visited left to right. For example, with [contact, block,
                    // coil], a Stop returned for the block skips the coil and is returned, while a
                    // non-Stop result for the coil becomes this sequence's result.
                    traversal = Visitor.Accept(element, this);
                    if (traversal == Traversal.Stop)
                    {
                        break;
                    }
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Operand operand)
        {
            ExceptionUtil.VerifyNotNull(operand, nameof(operand));
            // Operands are leaves, so the client's answer is returned as is.
            return _client.Visit(operand);
        }

        /// <inheritdoc/>
        public Traversal Visit(Contact contact)
        {
            ExceptionUtil.VerifyNotNull(contact, nameof(contact));
            Traversal traversal = _client.Visit(contact);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                // On Default the operand is visited next and its result becomes the contact's
                // result.
                traversal = Visit(contact.Operand);
                if (traversal == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }

            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Coil coil)
        {
            ExceptionUtil.VerifyNotNull(coil, nameof(coil));
            Traversal traversal = _client.Visit(coil);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                // Coil, InVariable and OutVariable follow the same pattern as Contact: the client
                // first, then the operand only on Default.
                traversal = Visit(coil.Operand);
                if (traversal == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Jump jump)
        {
            ExceptionUtil.VerifyNotNull(jump, nameof(jump));
            // Jumps and returns have no children here, so the client's answer is passed straight
            // back.
            return _client.Visit(jump);
        }

        /// <inheritdoc/>
        public Traversal Visit(Return ret)
        {
            ExceptionUtil.VerifyNotNull(ret, nameof(ret));
            return _client.Visit(ret);
        }

        /// <inheritdoc/>
        public Traversal Visit(InVariable inVariable)
        {
            ExceptionUtil.VerifyNotNull(inVariable, nameof(inVariable));
            Traversal traversal = _client.Visit(inVariable);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                traversal = Visit(inVariable.Operand);
                if (traversal == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(OutVariable outVariable)
        {
            ExceptionUtil.VerifyNotNull(outVariable, nameof(outVariable));
            Traversal traversal = _client.Visit(outVariable);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                traversal = Visit(outVariable.Operand);
                if (traversal == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }

            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(ParallelOpen parallelOpen)
        {
            ExceptionUtil.VerifyNotNull(parallelOpen, nameof(parallelOpen));
            Traversal traversal = _client.Visit(parallelOpen);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                // Branches are visited in order. A Stop returned for one branch skips the
                // remaining branches and propagates to the sequence holding this parallel element.
                foreach (Sequence branch in parallelOpen.Branches)
                {
                    traversal = Visitor.Accept(branch, this);
                    if (traversal == Traversal.Stop)
                    {
                        break;
                    }
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(ParallelClosed parallelClosed)
        {
            ExceptionUtil.VerifyNotNull(parallelClosed, nameof(parallelClosed));
            Traversal traversal = _client.Visit(parallelClosed);
            if (traversal == Traversal.Stop)
            {
                return Traversal.Stop;
            }
            if (traversal == Traversal.Default)
            {
                foreach (Sequence branch in parallelClosed.Branches)
                {
                    traversal = Visitor.Accept(branch, this);
                    if (traversal == Traversal.Stop)
                    {
                        break;
                    }
                }
            }
            return traversal;
        }

        /// <inheritdoc/>
        public Traversal Visit(Input input)
        {
            // There is no null check here, and a Stop needs no separate branch, because only
            // Default leads into the input's sequence.
            Traversal result = _client.Visit(input);
            if (result == Traversal.Default)
            {
                result = Visitor.Accept(input.Sequence, this);
            }
            return result;
        }

        /// <inheritdoc/>
        public Traversal Visit(Output output)
        {
            Traversal result = _client.Visit(output);
            // An output without an OutVariable has nothing below it, so the client's result is
            // returned unchanged.
            if (result == Traversal.Default && output.OutVariable != null)
            {
                result = Visitor.Accept(output.OutVariable, this);
            }
            return result;
        }

        /// <inheritdoc/>
        public Traversal Visit(Block block)
        {
            ExceptionUtil.VerifyNotNull(block, nameof(block));

            Traversal result = _client.Visit(block);

            if (result == Traversal.Stop)
            {
                return Traversal.Stop;
            }

            if (result == Traversal.Default)
            {

                // The instance operand is visited before the inputs and outputs, so a Stop from it
                // skips all of them.
                result = Visit(block.Instance);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }

                // The result passed in comes back unchanged only when the block has neither inputs
                // nor outputs.
                result = VisitInOuts(block, result);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }

            }

            return result;
        }

        /// <inheritdoc/>
        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            ExceptionUtil.VerifyNotNull(structuredTextBlock, nameof(structuredTextBlock));

            Traversal result = _client.Visit(structuredTextBlock);

            if (result == Traversal.Stop)
            {
                return Traversal.Stop;
            }

            if (result == Traversal.Default)
            {
                // The single input is visited before the single output.
                result = Visitor.Accept(structuredTextBlock.Input, this);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }

                result = Visitor.Accept(structuredTextBlock.Output, this);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }

            return result;
        }

        /// <summary>
        /// Visit all block inputs and outputs.
        /// </summary>
        /// <param name="block">the block.</param>
        /// <param name="result">the traversal.</param>
        /// <returns>The final traversal state.</returns>
        public Traversal VisitInOuts(Block block, Traversal result)
        {
            // All inputs are visited before any output, each in array order, and the first Stop
            // returns at once.
            foreach (Input input in block.Inputs)
            {
                result = Visitor.Accept(input, this);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }

            foreach (Output output in block.Outputs)
            {
                result = Visitor.Accept(output, this);
                if (result == Traversal.Stop)
                {
                    return Traversal.Stop;
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public Traversal VisitElement(ILadderElement element)
        {
            // Visits one element with the client that the last AcceptVisitor stored, without
            // replacing it.
            return Visitor.Accept(element, this);
        }
    }
}
