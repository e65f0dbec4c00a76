/*
 * Holds one reference to act on: the object's ladder path, the refactoring operation for it, and
 * the cross-reference node giving its text span, all fixed at construction.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ELREVIA.LadderObjectAP.Refactoring
{
    public sealed class PathOperation
    {
        public readonly ILadderPath Path;

        public readonly IRefactoringOperation Operation;

        public readonly ICrossReferenceNode Node;

        public PathOperation(ILadderPath path, IRefactoringOperation operation, ICrossReferenceNode xRefNode)
        {
            Path = path;
            Operation = operation;
            Node = xRefNode;
        }
    }
}
