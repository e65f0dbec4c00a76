/*
 * Runs an ILadderVisitor over a model, network, sequence, operand, input, output or single
 * element.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    [ReleasedInterface]
    public interface ILadderVisitorService
    {
        void AcceptVisitor(ILadderVisitor visitor, LadderDataModel model);

        void AcceptVisitor(ILadderVisitor visitor, Network network);

        void AcceptVisitor(ILadderVisitor visitor, Sequence sequence);

        /// <summary>
        /// This overload takes any element through its interface type, so callers need not name the
        /// concrete node class.
        /// </summary>
        void AcceptVisitor(ILadderVisitor visitor, ILadderElement element);

        void AcceptVisitor(ILadderVisitor visitor, Operand operand);

        void AcceptVisitor(ILadderVisitor visitor, Input input);

        void AcceptVisitor(ILadderVisitor visitor, Output output);
    }
}
