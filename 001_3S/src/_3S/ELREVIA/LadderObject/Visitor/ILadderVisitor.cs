/*
 * Gives one Visit overload per ladder node kind, from the whole model down to single inputs and
 * outputs. Each overload answers with a Traversal value.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    [ReleasedInterface]
    public interface ILadderVisitor
    {
        /// <summary>
        /// C# picks an overload by the argument's compile-time type, so the call must already hold
        /// the concrete node type.
        /// </summary>
        Traversal Visit(LadderDataModel model);

        Traversal Visit(Network network);

        Traversal Visit(Sequence seq);

        Traversal Visit(Operand operand);

        Traversal Visit(Contact contact);

        Traversal Visit(Coil coil);

        Traversal Visit(Block block);

        Traversal Visit(StructuredTextBlock structuredTextBlock);

        Traversal Visit(Jump jump);

        Traversal Visit(Return ret);

        Traversal Visit(InVariable inVariable);

        Traversal Visit(OutVariable outVariable);

        Traversal Visit(ParallelOpen parallelOpen);

        Traversal Visit(ParallelClosed parallelClosed);

        Traversal Visit(Input input);

        Traversal Visit(Output output);
    }
}
