/*
 * Classifies where a sequence sits: network, parallel branch, block input or none.
 */
namespace PELTELOR.ELREVIA.LadderObject.Util
{
    public enum KindOfSequence
    {
      Network,
      ParallelOpenBranch,
      ParallelClosedBranch,
      BlockInput,
      None,
    }
}
