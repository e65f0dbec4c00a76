/*
 * Inserts a fixed, non-empty array of networks into a ladder data model, either after all existing
 * networks or just before a named network. The base visitor walks the model and calls
 * ShouldPerformOperation to pick the nodes to act on. Only the LadderDataModel node qualifies, so
 * the LadderDataModel overload of PerformOperation does all the work. The networks, target path
 * and target part are set at construction and shared by every call.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class InsertNetworksVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// Networks to insert, in the given order; the array reference is stored as passed.
        /// </summary>
        private readonly Network[] _networks;

        public InsertNetworksVisitor(
                IIdentificationModel identificationModel,
                ILadderPath targetPath,
                Network[] networks,
                ILadderVisitorService lvs,
                bool dryRun)
                : base(identificationModel, targetPath, lvs, dryRun)
        {
            // A null or empty array is rejected here, so any successful insert adds at least one
            // network.
            ExceptionUtil.VerifyNotNullOrEmpty(networks, nameof(networks));

            _networks = networks;
        }

        protected override bool CheckBeforeTraversal()
        {
            // Insertion targets only the model or a whole network, so a path that points at
            // elements inside a network is refused before traversal.
            return _targetPath.ElementPath.Length == 0;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            return obj is LadderDataModel;
        }

        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            // Works on a copy, so the existing model's network array stays unchanged and a new
            // model is built from the copy.
            var newNetworks = new List<Network>(existingModel.Networks);
            // Stays -1 when neither targeting case below applies, which leads to the null result.
            int networkInsertIndex = -1;
            if (_targetPath.NetworkId == string.Empty && _targetPart == LadderPathPart.Model)
            {
                // Appends: with networks [A,B,C], index 3 places the new networks after C.
                networkInsertIndex = existingModel.Networks.Length;
            }
            else if (_targetPath.NetworkId != string.Empty && _targetPart == LadderPathPart.None)
            {
                // Inserts before the match: targeting B in [A,B,C] gives index 1, so the result is
                // [A,new…,B,C]. An unknown id makes FindIndex return -1.
                networkInsertIndex = newNetworks.FindIndex(n => n.Id == _targetPath.NetworkId);
            }
            if (networkInsertIndex >= 0)
            {
                newNetworks.InsertRange(networkInsertIndex, _networks);
                return new LadderDataModel(newNetworks.ToArray());
            }
            // Returned when no insert position was found.
            return null;
        }

        /// <summary>
        /// ShouldPerformOperation selects only the model node, and this overload and every other
        /// one below simply return null; they are excluded from code coverage.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Contact existingContact)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Coil existingCoil)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Jump existingJump)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Return existingReturn)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(InVariable existingInVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Operand PerformOperation(Operand existingOperand)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Input PerformOperation(Input existingInput)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Output PerformOperation(Output existingOutput)
        {
            return null;
        }
    }
}
