/*
 * Removes one input or output pin from a ladder function block and rebuilds the sequence that
 * holds the block. The constructor resolves the block from the pin's parent path, the 1-based pin
 * position, and the path one level above the block. CheckBeforeTraversal refuses a missing block,
 * any non-pin target, and the EN or ENO pin. ShouldPerformOperation matches that upper path, so
 * the Sequence overload does the work: it swaps in the rebuilt block. When the removed pin is the
 * block's main input or main output, it also drops the elements before or after the block.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
	internal sealed class RemoveBlockPinVisitor : ModificationVisitorBase
	{
		//[ Private Fields ]

		private readonly Block _parentBlock;
		/// <summary>
		/// Path of the object holding the block; traversal acts only on that path.
		/// </summary>
		private readonly ILadderPath _targetParentParentPath;

		/// <summary>
		/// 1-based pin position from the target path; outputs are numbered after all inputs.
		/// </summary>
		private readonly int _index;

		//[ Constructor ]

		public RemoveBlockPinVisitor(
			IIdentificationModel identificationModel,
			ILadderPath targetPath,
			Visitor.ILadderVisitorService lvs,
			Boolean dryRun)
			: base(identificationModel, targetPath, lvs, dryRun)
		{
			ILadderPath parentPath = targetPath.GetParent();
			if (parentPath != null)
			{
				_parentBlock = identificationModel.GetObject(parentPath) as Block;
				_index = _targetPath.ElementPath.QuickLast();
				_targetParentParentPath = parentPath.GetParent();
			}
		}

		//[ ModificationVisitor ]

		protected override Boolean CheckBeforeTraversal()
		{
			if (_parentBlock != null)
			{
				if (TargetObject is Input)
				{
					// Refuses to remove the EN pin at position 1 when En is set.
					return _parentBlock.En == false ||
						   _index != 1;
				}

				else if (TargetObject is Output)
				{
					// Refuses to remove ENO, the first output at Inputs.Length + 1, when Eno is
					// set. A block target falls through to false.
					return _parentBlock.Eno == false ||
						   _index != (_parentBlock.Inputs.Length + 1);
				}
			}

			return false;
		}

		protected override Boolean ShouldPerformOperation(ILadderPath path, Object obj)
		{
			return path.Equals(_targetParentParentPath);
		}

		[ExcludeFromCodeCoverage]
		protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
		{
			return default(LadderDataModel);
		}

		[ExcludeFromCodeCoverage]
		protected override Network PerformOperation(Network existingNetwork)
		{
			return default(Network);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(Contact existingContact)
		{
			return default(Contact);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(Coil existingCoil)
		{
			return default(Coil);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
		{
			return default(StructuredTextBlock);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(Jump existingJump)
		{
			return default(Jump);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(Return existingReturn)
		{
			return default(Return);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(InVariable existingInVariable)
		{
			return default(InVariable);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
		{
			return default(OutVariable);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
		{
			return default(ParallelOpen);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
		{
			return default(ParallelClosed);
		}

		[ExcludeFromCodeCoverage]
		protected override ILadderElement PerformOperation(Block existingBlock)
		{
			return default(Block);
		}

		[ExcludeFromCodeCoverage]
		protected override Operand PerformOperation(Operand existingOperand)
		{
			return default(Operand);
		}

		[ExcludeFromCodeCoverage]
		protected override Input PerformOperation(Input existingInput)
		{
			return default(Input);
		}

		[ExcludeFromCodeCoverage]
		protected override Output PerformOperation(Output existingOutput)
		{
			return default(Output);
		}

		protected override Sequence PerformOperation(Sequence existingSequence)
		{
			// This holds because CheckBeforeTraversal returns false when no block was found.
			Debug.Assert(_parentBlock != null);
			
			List<ILadderElement> ladderElements = new List<ILadderElement>(existingSequence.Elements);

			int indexOffsetBegin = 0;
			int indexOffsetEnd = 0;
			// Position of the old block in this sequence; both offsets below are measured from it.
			int elementIndex = ladderElements.IndexOf(_parentBlock);

			Int32? mainInputIndex = _parentBlock.GetMainInputIndex();
			if (mainInputIndex.HasValue && _parentBlock.Inputs[mainInputIndex.Value] == TargetObject)
			{
				// Removing the main input drops every element before the block: for [C1, C2, B,
				// Coil] the offset is 2.
				indexOffsetBegin = elementIndex;
			}

			Int32? mainOutputIndex = _parentBlock.GetMainOutputIndex();
			if (mainOutputIndex.HasValue && _parentBlock.Outputs[mainOutputIndex.Value] == TargetObject)
			{
				// Removing the main output drops every element after the block: for [C1, C2, B,
				// Coil] the offset is 4 - 3 = 1.
				indexOffsetEnd = Math.Max(0, ladderElements.Count - (elementIndex + 1));
			}

			List<Input> inputs = _parentBlock.Inputs.ToList();
			List<Output> outputs = _parentBlock.Outputs.ToList();

			if (TargetObject is Input)
			{
				// Position 1 maps to list index 0.
				inputs.RemoveAt(_index - 1);
			}
			else if (TargetObject is Output)
			{
				// inputs is unchanged in this branch, so with three inputs, position 5 removes
				// output index 1.
				outputs.RemoveAt(_index - inputs.Count - 1);
			}
			
			Block newBlock = new Block(
					_parentBlock.BlockType,
					_parentBlock.Instance,
					_parentBlock.CallType,
					inputs.ToArray(),
					outputs.ToArray(),
					_parentBlock.En,
					_parentBlock.Eno);
			ReplacedObjects[_parentBlock] = newBlock;

			ladderElements[elementIndex] = newBlock;
			// At most one offset is nonzero, since the target is either an input or an output.
			// [C1, C2, B, Coil] with the main input removed becomes [B', Coil].
			ladderElements.RemoveRange(0, indexOffsetBegin);
			// After a front removal the list can be shorter than elementIndex + 1, and RemoveRange
			// would throw there. For example, [C1, C2, B] minus its main input leaves one element
			// while elementIndex is 2, so the call is skipped.
			if (ladderElements.Count > elementIndex)
			{
				ladderElements.RemoveRange(elementIndex + 1, indexOffsetEnd);
			}

			Sequence newSequence = new Sequence(ladderElements.ToArray());
			// Both the block and its sequence are now recorded as replaced.
			ReplacedObjects[existingSequence] = newSequence;

			return newSequence;
		}

		/// <summary>
		/// The Map overrides add the given old-to-new pairs to ReplacedObjects, alongside the block
		/// and sequence recorded above.
		/// </summary>
		protected override void Map(ParallelOpen existingParallelOpen, ParallelOpen newParallelOpen)
		{
			ReplacedObjects[existingParallelOpen] = newParallelOpen;
		}

		protected override void Map(ParallelClosed existingParallelClosed, ParallelClosed newParallelClosed)
		{
			ReplacedObjects[existingParallelClosed] = newParallelClosed;
		}

		protected override void Map(Sequence existingSequence, Sequence newSequence)
		{
			ReplacedObjects[existingSequence] = newSequence;
		}
	}
}
