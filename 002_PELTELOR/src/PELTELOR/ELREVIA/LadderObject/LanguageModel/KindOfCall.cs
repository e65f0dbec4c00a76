/*
 * Classifies a call as operator, instance-less, instance-based or super/this.
 */
namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    internal enum KindOfCall
    {
        None, Operator, InstanceLess, InstanceBased, SuperOrThis
    };
} // namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
