/*
 * Finds a ladder sequence that needs block sequentialization and records its identification path.
 * A traversal service calls the matching Visit method for each element of the ladder model. Only
 * Visit(Sequence) does real work: when a sequence qualifies, it stores the path from the
 * identification model and returns Traversal.Specific. Every other element returns
 * Traversal.Default. The caller reads NextPathToSequentialize once the traversal ends.
 */
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Analysis
{
  /// <summary>
  /// Keeps its result in NextPathToSequentialize, so one instance carries state across a traversal
  /// and should not be shared between concurrent traversals.
  /// </summary>
  internal sealed class DetectBlockSequentializationVisitor : ILadderVisitor
  {
    #region Private fields

    private readonly IIdentificationModel _identificationModel;

    #endregion

    #region Constructor

    /// <summary>
    /// Both arguments are checked for null, but only the identification model is kept.
    /// </summary>
    public DetectBlockSequentializationVisitor(IIdentificationModel identificationModel, ILadderVisitorService lvs)
    {
      ExceptionUtil.VerifyNotNull(identificationModel, "identificationModel");
      ExceptionUtil.VerifyNotNull(lvs, "lvs");

      _identificationModel = identificationModel;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Null until a qualifying sequence is visited. Each qualifying sequence overwrites it, and
    /// nothing here resets it.
    /// </summary>
    public ILadderPath NextPathToSequentialize
    {
      get;
      private set;
    }

    #endregion

    #region ILadderVisitor Members

    #region Structural elements

    public Traversal Visit(LadderDataModel model)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Network network)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Sequence seq)
    {
      // A sequence qualifies if any element is a Block with at least one input and no empty input,
      // or a StructuredTextBlock whose input is not empty. A block with zero inputs never
      // qualifies.
      if(!seq.Elements.Any(
        e => {
          Block block = e as Block;
          if(block != null && block.Inputs.Any() && !block.HasEmptyInput()) return true;
          StructuredTextBlock stBlock = e as StructuredTextBlock;
          return stBlock != null && !stBlock.Input.IsEmpty();
        }))
        return Traversal.Default;

      SetNextObjectToSequentialize(seq);
      return Traversal.Specific;
    }

    #endregion

    #region Functional elements

    public Traversal Visit(Operand operand)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Contact contact)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Coil coil)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Block block)
    {
      return Traversal.Default;
    }

    public Traversal Visit(StructuredTextBlock structuredTextBlock)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Jump jump)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Return ret)
    {
      return Traversal.Default;
    }

    public Traversal Visit(InVariable inVariable)
    {
      return Traversal.Default;
    }

    public Traversal Visit(OutVariable outVariable)
    {
      return Traversal.Default;
    }

    public Traversal Visit(ParallelOpen parallelOpen)
    {
      return Traversal.Default;
    }

    public Traversal Visit(ParallelClosed parallelClosed)
    {
      return Traversal.Default;
    }

    #endregion

    #region Composite elements

    public Traversal Visit(Input input)
    {
      return Traversal.Default;
    }

    public Traversal Visit(Output output)
    {
      return Traversal.Default;
    }

    #endregion

    #endregion

    #region Private functions

    /// <summary>
    /// Turns the visited object into a path through the identification model, so the result names a
    /// location in the model rather than the object itself.
    /// </summary>
    private void SetNextObjectToSequentialize(object obj)
    {
      NextPathToSequentialize = _identificationModel.GetPath(obj);
    }

    #endregion
  }
}
