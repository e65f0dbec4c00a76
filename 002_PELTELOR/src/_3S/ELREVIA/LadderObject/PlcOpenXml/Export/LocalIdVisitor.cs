/*
 * Assigns local ids to ladder elements during a visitor walk, storing them in LocalIds keyed by
 * the element itself or by a string naming a network's comment, title or label. Every Visit
 * returns Traversal.Default. Use one instance for the whole walk so the ids stay unique, and read
 * LocalIds only once the walk is done.
 */
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Export
{
    /// <summary>
    /// Gives every exported element, and the comment, title and label of every network, its own
    /// local id. The ids count up from 1, so they never take 0 or 2147483647, which the left and
    /// right power rails use.
    /// </summary>
    internal sealed class LocalIdVisitor : ILadderVisitor
    {
        /// <summary>
        /// Add reads the value and then increments it, so the first key gets 1, the second 2, and
        /// so on.
        /// </summary>
        private ulong _nextLocalId = 1;

        public Dictionary<object, ulong> LocalIds { get; } = new Dictionary<object, ulong>();

        public Traversal Visit(LadderDataModel model)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Network network)
        {
            // The keys are strings built from network.Id, so networks sharing an Id share these
            // three ids. With the counter at 1, the comment, title and label get 1, 2 and 3.
            Add($"Comment({network.Id})");
            Add($"Title({network.Id})");
            Add($"Label({network.Id})");
            return Traversal.Default;
        }

        public Traversal Visit(Sequence seq)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Operand operand)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Contact contact)
        {
            return Add(contact);
        }

        public Traversal Visit(Coil coil)
        {
            return Add(coil);
        }

        public Traversal Visit(Block block)
        {
            return Add(block);
        }

        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            return Add(structuredTextBlock);
        }

        public Traversal Visit(Jump jump)
        {
            return Add(jump);
        }

        public Traversal Visit(Return ret)
        {
            return Add(ret);
        }

        public Traversal Visit(InVariable inVariable)
        {
            return Add(inVariable);
        }

        public Traversal Visit(OutVariable outVariable)
        {
            return Add(outVariable);
        }

        public Traversal Visit(ParallelOpen parallelOpen)
        {
            return Add(parallelOpen);
        }

        public Traversal Visit(ParallelClosed parallelClosed)
        {
            return Add(parallelClosed);
        }

        /// <summary>
        /// Inputs and outputs get no id of their own.
        /// </summary>
        public Traversal Visit(Input input)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Output output)
        {
            return Traversal.Default;
        }

        private Traversal Add(object key)
        {
            // A key seen again keeps its first id and uses up no number, so the ids have no gaps.
            if (!LocalIds.ContainsKey(key))
            {
                LocalIds.Add(key, _nextLocalId++);
            }
            return Traversal.Default;
        }
    }
}
