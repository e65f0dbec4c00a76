using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    /// <summary>
    /// Visitor extensions for all relevant language model elements that provide easy access to the visitor interface.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="model">LadderDataModel</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Accept(this LadderDataModel model, ILadderVisitor visitor)
        {
            // Each overload dispatches by the static type of the receiver to the matching Visit
            // overload. A value typed as a base type will not select the derived Visit.
            return visitor.Visit(model);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="sequence">Sequence</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Sequence sequence, ILadderVisitor visitor)
        {
            // The returned Traversal comes straight from the visitor; nothing here inspects it or
            // visits children.
            return visitor.Visit(sequence);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="contact">Contact</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Contact contact, ILadderVisitor visitor)
        {
            // Extension methods accept a null receiver, so a null element is passed on to the
            // visitor unchanged.
            return visitor.Visit(contact);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="block">Block</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Block block, ILadderVisitor visitor)
        {
            // The visitor decides whether the block's inputs and outputs are visited.
            return visitor.Visit(block);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="coil">Coil</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Coil coil, ILadderVisitor visitor)
        {
            // Same direct dispatch as the other overloads; no state is kept between calls.
            return visitor.Visit(coil);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="inVar">InVariable</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this InVariable inVar, ILadderVisitor visitor)
        {
            return visitor.Visit(inVar);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="outVar">OutVariable</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this OutVariable outVar, ILadderVisitor visitor)
        {
            return visitor.Visit(outVar);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="ret">Return</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Return ret, ILadderVisitor visitor)
        {
            return visitor.Visit(ret);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="jump">Jump</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Jump jump, ILadderVisitor visitor)
        {
            return visitor.Visit(jump);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="parallelOpen">ParallelOpen</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this ParallelOpen parallelOpen, ILadderVisitor visitor)
        {
            return visitor.Visit(parallelOpen);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="parallelClosed">ParallelClosed</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this ParallelClosed parallelClosed, ILadderVisitor visitor)
        {
            // ParallelOpen and ParallelClosed have separate Visit overloads, so a visitor must
            // handle both kinds.
            return visitor.Visit(parallelClosed);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="structuredTextBlock">StructuredTextBlock</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this StructuredTextBlock structuredTextBlock, ILadderVisitor visitor)
        {
            return visitor.Visit(structuredTextBlock);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="network">Network</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Network network, ILadderVisitor visitor)
        {
            // A network is visited as one element here; its contents are traversed only if the
            // visitor does so.
            return visitor.Visit(network);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="input">Input</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Input input, ILadderVisitor visitor)
        {
            return visitor.Visit(input);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="output">Output</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Output output, ILadderVisitor visitor)
        {
            return visitor.Visit(output);
        }

        /// <summary>
        /// Accept method for the visitor interface
        /// <param name="operand">Operand</param>
        /// <param name="visitor">Visitor <see cref="ILadderVisitor"/></param>
        /// </summary>
        public static Traversal Accept(this Operand operand, ILadderVisitor visitor)
        {
            // Operands can be visited on their own, without visiting the element that holds them.
            return visitor.Visit(operand);
        }
    }
}
