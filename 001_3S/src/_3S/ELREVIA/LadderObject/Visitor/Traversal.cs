/*
 * Answer a visitor gives per node; implicit numbering makes Default 0, Specific 1, Stop 2.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    public enum Traversal
    {
        [ReleasedEnumMember]
        Default,
        [ReleasedEnumMember]
        Specific,
        [ReleasedEnumMember]
        Stop
    }
}
