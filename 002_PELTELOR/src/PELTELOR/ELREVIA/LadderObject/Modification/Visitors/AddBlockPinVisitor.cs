/*
 * Adds one pin to a ladder function block by rebuilding the block with a new input or output. The
 * constructor resolves the owning block and the 1-based pin position from the target path.
 * CheckBeforeTraversal then refuses a missing block, any other target kind, and the position of an
 * EN or ENO pin. During traversal ShouldPerformOperation matches only that block instance. The
 * Block overload of PerformOperation builds the replacement and records it in ReplacedObjects, and
 * the other overloads return default.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
	internal sealed class AddBlockPinVisitor : ModificationVisitorBase
	{
		//[ Private Fields ]

		private readonly Block _parentBlock;

		/// <summary>
		/// When the target is a pin, this is the last element of its path. Inputs count from 1 and
		/// outputs continue after the last input, so with three inputs the first output is position
		/// 4.
		/// </summary>
		private readonly int _index;

		private readonly String _stNewPinName;

		/// <summary>
		/// Default operand expression for the new pin; null gives Operand.Void.
		/// </summary>
		private readonly String _stDefaultParameter;

		//[ Constructor ]

		public AddBlockPinVisitor(
			IIdentificationModel identificationModel,
			ILadderPath targetPath,
			String newPinName,
			String defaultValue,
			Visitor.ILadderVisitorService lvs,
			Boolean dryRun)
			: base(identificationModel, targetPath, lvs, dryRun)
		{
			ILadderPath blockPath;
			// A BlockInput or BlockOutput part marks the block itself as the target, which means
			// append. Otherwise the target is an existing pin and the block is its parent.
			if (_targetPart == LadderPathPart.BlockInput || _targetPart == LadderPathPart.BlockOutput)
			{
				blockPath = targetPath.WithoutPart();
			}
			else
			{
				blockPath = targetPath.GetParent();
			}

			if (blockPath != null)
			{
				_parentBlock = identificationModel.GetObject(blockPath) as Block;
				_index = _targetPath.ElementPath.QuickLast();
			}

			_stNewPinName = newPinName;
			_stDefaultParameter = defaultValue;
		}

		//[ ModificationVisitor ]

		protected override Boolean CheckBeforeTraversal()
		{
			if (_parentBlock != null)
			{
				if (TargetObject is Input)
				{
					// With En set, the first input at position 1 is treated as the EN pin, so
					// inserting there is refused: En true with index 1 gives false, and index 2
					// gives true.
					return _parentBlock.En == false ||
						   _index != 1;
				}

				else if (TargetObject is Output)
				{
					// Likewise ENO is the first output, at Inputs.Length + 1: with three inputs
					// and Eno set, index 4 is refused.
					return _parentBlock.Eno == false ||
						   _index != (_parentBlock.Inputs.Length + 1);
				}

				else if (TargetObject is Block)
				{
					// A block target only appends, so no position needs checking.
					return true;
				}
			}

			return false;
		}

		protected override Boolean ShouldPerformOperation(ILadderPath path, Object obj)
		{
			// Reference comparison against the resolved block, so only that instance is rebuilt.
			return obj == _parentBlock;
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
		protected override Sequence PerformOperation(Sequence existingSequence)
		{
			return default(Sequence);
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

		protected override ILadderElement PerformOperation(Block existingBlock)
		{
			Input CreateInput()
			{
				return new Input(
							new Pin(_stNewPinName, Modifier.None),
							Sequence.Single(new InVariable(CreateOperand())));
			}
			Output CreateOutput()
			{
				return new Output(
							new Pin(_stNewPinName, Modifier.None),
							new OutVariable(CreateOperand()));
			}
			Operand CreateOperand()
			{
				// A null default gives Operand.Void; any other string becomes an operand with an
				// empty comment and no modifier.
				if (_stDefaultParameter == null)
				{
					return Operand.Void;
				}

				return new Operand(_stDefaultParameter, String.Empty, Modifier.None);
			}

			List<Input> inputs = existingBlock.Inputs.ToList();
			List<Output> outputs = existingBlock.Outputs.ToList();

			if (TargetObject is Input)
			{
				// Inserts before the targeted pin: inputs [EN, A, B] with index 2 put the new pin
				// at list position 1, giving [EN, new, A, B].
				inputs.Insert(_index - 1, CreateInput());
			}
			else if (TargetObject is Output)
			{
				// inputs is unchanged in this branch, so this is the old input count: with three
				// inputs and index 5 the new output goes to position 1, after ENO.
				outputs.Insert(_index - inputs.Count - 1, CreateOutput());
			}
			else if (TargetObject is Block)
			{
				// Appends at the end; with any other part nothing is added, but the block is still
				// rebuilt.
				if (_targetPart == LadderPathPart.BlockInput)
				{
					inputs.Add(CreateInput());
				}
				else if (_targetPart == LadderPathPart.BlockOutput)
				{
					outputs.Add(CreateOutput());
				}
			}
			
			Block newBlock = new Block(
					existingBlock.BlockType,
					existingBlock.Instance,
					existingBlock.CallType,
					inputs.ToArray(),
					outputs.ToArray(),
					existingBlock.En,
					existingBlock.Eno);
			// Records the old-to-new pairing in the shared ReplacedObjects map before returning
			// the new block.
			ReplacedObjects[existingBlock] = newBlock;
			return newBlock;
		}
	}
}
