/*
 * Shared setup and checks for visitors that restructure parallel branches in a ladder network,
 * given a source path and a target path. Construction resolves the source object and its parent.
 * It then finds the nearest sequence enclosing both the source's container and the target's
 * container and stores its path in _commonPath. Traversal performs the operation only at that
 * path, where derived classes override PerformOperation(Sequence); every other PerformOperation
 * overload here returns null. PathsAreAprioriInvalid and the two private path helpers let derived
 * classes reject source and target pairs that cannot be joined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal abstract class ExecuteBranchCommandVisitorBase : ModificationVisitorBase
    {
        /// <summary>
        /// _sourcePath holds the source path with its part stripped and _sourcePart holds that part
        /// separately, so object lookups use the bare path while checks such as
        /// PathsAreAprioriInvalid read the part.
        /// </summary>
        protected ILadderPath _sourcePath;
		protected LadderPathPart _sourcePart;
        /// <summary>
		/// The source object
		/// </summary>
        private Object _sourceObject;
        /// <summary>
        /// Parent of the source object when that parent is an ILadderElement, otherwise null;
        /// derived visitors look for it among the elements of the common sequence.
        /// </summary>
        protected ILadderElement _srcParent;
        /// <summary>
        /// Filled by derived visitors with the objects they produce and exposed through
        /// LadderItemsToSelect.
        /// </summary>
        protected List<Object> _ladderItemsToSelect;

        /// <summary>
	    /// Points to the first common element on the path between source and target (mainly a "stop signal" for the path search)
	    /// </summary>
        protected ILadderPath _commonPath;
        /// <summary>
        /// The object at <see cref="_commonPath"/> cache
        /// </summary>
        private Object _commonObject;
        
		/// <summary>
		/// True, when the operation cannot be performed for the given source and target
		/// </summary>
        protected Boolean _bOperationImpossible;

        public abstract ILadderElement AffectedParallel { get; }
        public abstract Int32[] AffectedIndices { get; }


        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Object SourceObject
        {
            get { return _sourceObject; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Network SourceNetwork
        {
            get { return _sourceObject as Network; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Sequence SourceSequence
        {
            get { return _sourceObject as Sequence; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Operand SourceOperand
        {
            get { return _sourceObject as Operand; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected ILadderElement SourceElement
        {
            get { return _sourceObject as ILadderElement; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Sequence CommonSequence
        {
            get { return _commonObject as Sequence; }
        }

        /// <summary>
        /// Used in this visitor to abbreviate the associated cast.
        /// </summary>
        protected Network CommonNetwork
        {
            get { return _commonObject as Network; }
        }

        /// <summary>
        /// Init runs before the selection list is created, so a source path that does not resolve
        /// throws InvalidOperationException and no visitor is built.
        /// </summary>
        protected ExecuteBranchCommandVisitorBase(IIdentificationModel identificationModel, ILadderPath startOfSelection, ILadderPath targetPath, ILadderVisitorService lvs, Boolean dryRun)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            Init(startOfSelection, targetPath);
            _ladderItemsToSelect = new List<object>();
		}

        /// <summary>
        /// Resolves source and target and computes _commonPath. It sets _bOperationImpossible
        /// instead of throwing in these cases: a source or target has no index in its enclosing
        /// sequence, the target has no enclosing sequence at all, or the nearest common ancestor is
        /// a network.
        /// </summary>
        protected void Init(ILadderPath sourcePath, ILadderPath targetPath)
        {
            // The base initialisation runs first, because the target branch below reads
            // _targetPath, _targetPart and the Target* properties.
            Init(targetPath);

            _sourcePath = sourcePath.WithoutPart();
            _sourcePart = sourcePath.Part;
            _sourceObject = _identificationModel.GetObject(_sourcePath);
            if (_sourceObject == null)
            {
                throw new InvalidOperationException($"Path {_sourcePath} does not exist in the identification model.");
            }
            // If the parent object is not an ILadderElement, the as-cast leaves _srcParent null.
            _srcParent = _identificationModel.GetObject(_sourcePath?.GetParent()) as ILadderElement;


            // A target that is itself a sequence, network or model serves as its own container.
            // Any other target is mapped to the sequence that holds it, and an index of -1 there
            // marks the operation impossible.
            ILadderPath targetParentPath;
            if (TargetSequence != null)
            {
                targetParentPath = _targetPath;
            }
            else if (TargetNetwork != null)
            {
                targetParentPath = _targetPath;
            }
            else if (TargetModel != null)
            {
                targetParentPath = _targetPath;
            }
            else
            {
                Int32 indexInSequence;
                targetParentPath = GetParentSequenceForPath(_targetPath, _targetPart, out indexInSequence);
                if (indexInSequence == -1)
                {
                    _bOperationImpossible = true;
                }
            }
            // Without a target container no common ancestor can be computed, so initialisation
            // stops here and _commonPath stays unset.
            if (targetParentPath == null)
            {
                _bOperationImpossible = true;
                return;
            }
            // Same resolution as for the target, except that a model is not accepted as its own
            // container for the source.
            ILadderPath sourceParentPath;
            if (SourceSequence != null)
            {
                sourceParentPath = _sourcePath;
            }
            else if (SourceNetwork != null)
            {
                sourceParentPath = _sourcePath;
            }
            else
            {
                Int32 indexInSequence;
                sourceParentPath = GetParentSequenceForPath(_sourcePath, _sourcePart, out indexInSequence);
                if (indexInSequence == -1)
                {
                    _bOperationImpossible = true;
                }
            }
            // A common ancestor that is a sequence is accepted directly; a common ancestor that is
            // a network marks the operation impossible.
            _commonPath = targetParentPath.GetCommonAncestor(sourceParentPath);
            _commonObject = _identificationModel.GetObject(_commonPath);
            if (CommonSequence != null)
            {
                return;
            }
            if (CommonNetwork != null)
            {
                _bOperationImpossible = true;
                return;
            }
            // Any other ancestor is climbed to its nearest enclosing sequence, and the index is
            // discarded. If no sequence encloses it, the empty path is used instead.
            _commonPath = GetParentSequenceForPath(_commonPath, LadderPathPart.None, out _);
            if (_commonPath == null)
            {
                _commonPath = new LadderPath(String.Empty);
            }
        }

        internal List<Object> LadderItemsToSelect
        {
            get { return _ladderItemsToSelect; }
        }

        protected override Boolean CheckBeforeTraversal()
        {
            return true;
        }

        /// <summary>
        /// Only the node whose path equals _commonPath gets true; every other visited node gets
        /// false.
        /// </summary>
        protected override Boolean ShouldPerformOperation(ILadderPath path, Object obj)
        {
            return path.Equals(_commonPath);
        }

        /// <summary>
        /// Paths belonging to different networks are not allowed.
        /// Source and target must point to the allowed path parts.
        /// The routes of source and target must not differ in a block input
        /// other than the block's main input.
        /// </summary>
        /// <returns>Whether the paths are a priori invalid </returns>
        protected Boolean PathsAreAprioriInvalid
        {
            get
            {
                // source and target are different networks
                if (_sourcePath.NetworkId != _targetPath.NetworkId)
                {
                    return true;
                }

                // Only input targets (the slot before an element) or output targets (the end of a
                // sequence) and output sources are meaningful connection points here.
                if (_targetPart != LadderPathPart.Before && _targetPart != LadderPathPart.Last)
                {
                    return true;
                }
                if (_sourcePart != LadderPathPart.Last)
                {
                    return true;
                }

                // Each route lists the objects strictly between an endpoint and _commonPath,
                // filtered to Input pins. A difference therefore means that one endpoint reaches
                // the common sequence through a block input the other endpoint does not pass.
                IEnumerable<Input> sourceRoute = FindRoute(_sourcePath, _commonPath).OfType<Input>();
                IEnumerable<Input> targetRoute = FindRoute(_targetPath, _commonPath).OfType<Input>();

                // Symmetric difference of the two routes; Except also drops duplicate entries.
                IEnumerable<Input> differences = sourceRoute.Except(targetRoute).Concat(targetRoute.Except(sourceRoute));

                foreach (Input bp in differences.ToList())
                {
                    ILadderPath difPin = _identificationModel.GetPath(bp);
                    ILadderElement difParent = _identificationModel.GetObject(difPin.GetParent()) as ILadderElement;
                    Debug.Assert(difParent is Block || difParent is StructuredTextBlock);
                    Block difBlock = difParent as Block;

                    // Only a Block that reports a main input is checked, so a differing
                    // StructuredTextBlock input, or an input of a block without a main input,
                    // never makes the paths invalid.
                    if (difBlock != null)
                    {
                        Int32? mainInputIndex = difBlock.GetMainInputIndex();
                        if (mainInputIndex != null)
                        {
                            // A pin's element path entry is one above its input index: an entry of
                            // 3 is compared with main input index 2.
                            Int32 inputIndex = difPin.ElementPath.QuickLast() - 1;
                            if (mainInputIndex != inputIndex)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// None of these overloads act on their node: each returns null, and
        /// PerformOperation(Sequence) is left to the derived visitor.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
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

        /// <summary>
        /// Finds the sequence that encloses a path and the position within it. An Input pin maps to
        /// its own sequence, with index set to that sequence's last element, which is -1 if the
        /// sequence is empty. Otherwise the method climbs until the parent is a Sequence and takes
        /// the index from the ancestor sitting directly in it. For Before the index is the last
        /// element path entry minus one, otherwise the entry itself, so an entry of 3 gives 2 for
        /// Before and 3 for Last.
        /// </summary>
        private ILadderPath GetParentSequenceForPath(ILadderPath path, LadderPathPart part, out Int32 index)
        {
            index = -1;
            if (path == null)
            {
                return null;
            }

            Input inPin = _identificationModel.GetObject(path) as Input;
            if (inPin != null)
            {
                Sequence inSeq = inPin.Sequence;
                index = inSeq.Elements.Length - 1;
                return _identificationModel.GetPath(inSeq);
            }

            ILadderPath parentPath = path.GetParent();

            if (parentPath == null)
            {
                return null;
            }

            object parentObject = _identificationModel.GetObject(parentPath);
            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is Sequence)
            {
                // With no element path entries the index stays -1 even though a sequence path is
                // returned.
                if (path.ElementPath.Any())
                {
                    if (part == LadderPathPart.Before)
                    {
                        index = path.ElementPath.QuickLast() - 1;
                    }
                    else
                    {
                        index = path.ElementPath.QuickLast();
                    }
                }
                return parentPath;
            }

            return GetParentSequenceForPath(parentPath, part, out index);
        }

        /// <summary>
        /// Walks upward from fromPath, adding the object at each ancestor. fromPath itself is
        /// excluded and the walk stops before toPath; if toPath is never met, it ends at the root
        /// and the list holds every ancestor.
        /// </summary>
        private List<Object> FindRoute(ILadderPath fromPath, ILadderPath toPath)
        {
            var route = new List<Object>();
            ILadderPath parentPath = fromPath;
            while (true)
            {
                parentPath = parentPath.GetParent();
                if (parentPath == null || parentPath.Equals(toPath))
                {
                    break;
                }

                object parentObject = _identificationModel.GetObject(parentPath);
                route.Add(parentObject);
            }

            return route;
        }
    }
}
