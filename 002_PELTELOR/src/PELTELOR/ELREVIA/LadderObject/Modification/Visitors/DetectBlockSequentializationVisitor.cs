/*
 * Finds the first sequence in a ladder traversal that holds a block or structured-text block with
 * filled inputs, and records that sequence's path. The traversal is driven from outside through
 * the ILadderVisitor callbacks. Only Visit(Sequence) inspects anything; every other callback lets
 * the walk continue, and the first match stops it. Callers read NextPathToSequentialize
 * afterwards, and it stays null when no sequence qualifies.
 */
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    /// A ladder visitor to detect the first object that needs to be sequentalized.
    /// </summary>
    internal sealed class DetectBlockSequentializationVisitor : ILadderVisitor
    {
        #region Private fields

        /// <summary>
        /// The identification model of the visitor.
        /// </summary>
        private readonly IIdentificationModel _identificationModel;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor of the class DetectBlockSequentializationVisitor.
        /// </summary>
        /// <param name="identificationModel">The identification model.</param>
        /// <param name="lvs">The ladder visitor service.</param>
        public DetectBlockSequentializationVisitor(IIdentificationModel identificationModel, ILadderVisitorService lvs)
        {
            // Both arguments must be non-null, so a null argument is rejected here at construction
            // rather than during a later traversal.
            ExceptionUtil.VerifyNotNull(identificationModel, "identificationModel");
            ExceptionUtil.VerifyNotNull(lvs, "lvs");

            this._identificationModel = identificationModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The path the found object.
        /// </summary>
        public ILadderPath NextPathToSequentialize { get; private set; }

        #endregion

        #region ILadderVisitor Interface

        /// <summary>
        /// Models, networks and element kinds are never candidates themselves; returning Default
        /// lets the traversal go on to their children, so nested sequences still get visited.
        /// </summary>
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
            // A Block counts only when it has at least one input and none of its inputs is empty;
            // a StructuredTextBlock counts when its Input is not empty. For example, a block with
            // inputs A and B both wired makes the sequence match, while the same block with B
            // unwired does not.
            if (!seq.Elements.Any(e => { var b = e as Block; if (b != null && b.Inputs.Any() && !b.HasEmptyInput()) return true; var s = e as StructuredTextBlock; return s != null && !s.Input.IsEmpty(); }))
            { 
                return Traversal.Default;
            }

            SetNextObjectToSequentialize(seq);
            // Stop ends the walk, so the first qualifying sequence in traversal order is the one
            // reported and later matches cannot overwrite it.
            return Traversal.Stop;
        }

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

        public Traversal Visit(Input input)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Output output)
        {
            return Traversal.Default;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Sets the next object to sequentialize.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SetNextObjectToSequentialize(object obj)
        {
            // The object is turned into a path through the identification model so the caller can
            // locate it once the visitor is done.
            this.NextPathToSequentialize = this._identificationModel.GetPath(obj);
        }

        #endregion
    }
}
