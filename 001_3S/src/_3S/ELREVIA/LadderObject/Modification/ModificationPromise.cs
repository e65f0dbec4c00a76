/*
 * Parameterless callback; invoking it produces a ModificationResult on demand.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    [ReleasedDelegate]
    public delegate ModificationResult ModificationPromise();
}
