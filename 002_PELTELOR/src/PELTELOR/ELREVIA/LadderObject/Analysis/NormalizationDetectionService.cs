/*
 * Collects the ladder paths that are due for normalization, at a whole-model, network or sequence
 * level. Each overload runs a DetectNormalizationVisitor over a sequence through the shared
 * visitor service and reads its NextPathToNormalize. Each visited sequence contributes at most one
 * path. The overloads return an empty array, never null, when nothing is due.
 */
using PELTELOR.ELREVIA.LadderObject.Util;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Analysis
{
  [ElreVia.Core.Components.TypeGuid("{B596E48C-9C84-4B46-BCAE-25066A47922A}")]
  public class NormalizationDetectionService : INormalizationDetectionService
  {
    public Identification.ILadderPath[] DuePaths(LadderDataModel dataModel, Identification.IIdentificationModel identificationModel)
    {
      DetectNormalizationVisitor visitor = new DetectNormalizationVisitor(identificationModel, LadderServices.Visitor);
      List<Identification.ILadderPath> paths = new List<Identification.ILadderPath>();
      // Returns one entry per network that reports a path, in network order. For example, with
      // three networks where the first and third are due, it returns two paths.
      foreach (Network network in dataModel.Networks)
      {
        // The same visitor is reused across networks, so it is reset first; otherwise an earlier
        // network's path could be reported again.
        visitor.Init();
        LadderServices.Visitor.AcceptVisitor(visitor, network.Sequence);
        if (visitor.NextPathToNormalize != null)
        {
          paths.Add(visitor.NextPathToNormalize);
        }
      }
      return paths.ToArray();
    }

    public Identification.ILadderPath[] DuePaths(Network network, Identification.IIdentificationModel identificationModel)
    {
      DetectNormalizationVisitor visitor = new DetectNormalizationVisitor(identificationModel, LadderServices.Visitor);
      LadderServices.Visitor.AcceptVisitor(visitor, network.Sequence);
      if (visitor.NextPathToNormalize == null)
      {
        // Returns an empty array rather than null, so callers can iterate the result directly.
        return Enumerable.Empty<Identification.ILadderPath>().ToArray<Identification.ILadderPath>();
      }
      return new Identification.ILadderPath[] { visitor.NextPathToNormalize };
    }

    public Identification.ILadderPath[] DuePaths(Sequence sequence, Identification.IIdentificationModel identificationModel)
    {
      DetectNormalizationVisitor visitor = new DetectNormalizationVisitor(identificationModel, LadderServices.Visitor);
      LadderServices.Visitor.AcceptVisitor(visitor, sequence);
      if (visitor.NextPathToNormalize == null)
      {
        return Enumerable.Empty<Identification.ILadderPath>().ToArray<Identification.ILadderPath>();
      }
      return new Identification.ILadderPath[] { visitor.NextPathToNormalize };
    }
  }
}
