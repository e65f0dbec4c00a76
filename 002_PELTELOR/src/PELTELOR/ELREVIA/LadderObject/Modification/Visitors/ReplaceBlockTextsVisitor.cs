/*
 * Rewrites the texts of one ladder block: its type name, instance expression and comment, and the
 * names of its input and output pins. Any replacement value may be null, meaning the current one
 * is kept. CheckBeforeTraversal requires the target to be a Block, and ShouldPerformOperation
 * matches only its exact path. The Block overload of PerformOperation then builds the new block,
 * calling GetInputs and GetOutputs for the pins. Each renamed pin and the block are recorded in
 * ReplacedObjects, while wiring, modifiers, call type and EN/ENO flags carry over.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using System;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
	internal sealed class ReplaceBlockTextsVisitor : ModificationVisitorBase
	{
		//[ Private Fields ]

		private readonly String _newBlockType;
		/// <summary>
		/// Null keeps the current instance expression.
		/// </summary>
		private readonly String _newInstance;
		/// <summary>
		/// Null keeps the current instance comment.
		/// </summary>
		private readonly String _newInstaceComment;
		/// <summary>
		/// Names for the pins after EN, in order; null entries keep the old name and extra entries
		/// are ignored.
		/// </summary>
		private readonly String[] _newInputPinNames;
		/// <summary>
		/// Same rule for outputs, counted after ENO.
		/// </summary>
		private readonly String[] _newOutputPinNames;

		//[ Constructor ]

		public ReplaceBlockTextsVisitor(
			IIdentificationModel identificationModel,
			ILadderPath targetPath,
			Visitor.ILadderVisitorService lvs,
			Boolean dryRun,
			String newBlockType,
			String newInstance,
			String newInstaceComment,
			String[] newInputPinNames,
			String[] newOutputPinNames)
			: base(identificationModel, targetPath, lvs, dryRun)
		{
			_newBlockType = newBlockType;
			_newInstance = newInstance;
			_newInstaceComment = newInstaceComment;
			_newInputPinNames = newInputPinNames;
			_newOutputPinNames = newOutputPinNames;
		}

		//[ ModificationVisitor ]

		protected override Boolean CheckBeforeTraversal()
		{
			return TargetElement is Block;
		}

		protected override Boolean ShouldPerformOperation(ILadderPath path, Object obj)
		{
			return path.Equals(_targetPath);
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
			Operand newInstance;
			// With neither text given, the existing operand is reused as is. Otherwise a new
			// operand mixes the given and existing parts and keeps the old modifier.
			if (_newInstance == null && _newInstaceComment == null)
			{
				newInstance = existingBlock.Instance;
			}
			else
			{
				newInstance = new Operand(
						_newInstance ?? existingBlock.Instance.Expression,
						_newInstaceComment ?? existingBlock.Instance.Comment,
						existingBlock.Instance.Modifier);
			}
			
			Input[] newInputs = GetInputs(existingBlock);
			Output[] newOutputs = GetOutputs(existingBlock);

			Block newBlock = new Block(
					_newBlockType ?? existingBlock.BlockType,
					newInstance,
					existingBlock.CallType,
					newInputs,
					newOutputs,
					existingBlock.En,
					existingBlock.Eno);
			ReplacedObjects[existingBlock] = newBlock;
			return newBlock;
		}

		private Input[] GetInputs(Block existingBlock)
		{
			// This is a copy of the block's array, and pins are replaced in the copy.
			Input[] result = (Input[])existingBlock.Inputs.Clone();
			if (_newInputPinNames != null)
			{
				// With En set, name 0 goes to the second pin, skipping EN.
				int enOffset = existingBlock.En ? 1 : 0;
				// Stops at the shorter of the non-EN pins and the names. En true, pins [EN, A, B]
				// and names [X, null, Z] give [EN, X, B]; Z has no pin.
				for (Int32 i = 0; i < result.Length - enOffset && i < _newInputPinNames.Length; ++i)
				{
					if (_newInputPinNames[i] != null)
					{
						Input replacementPin = new Input(
							new Pin(_newInputPinNames[i], result[i + enOffset].Pin.Modifier),
							result[i + enOffset].Sequence);
						// Records the old pin against its replacement, which keeps the old
						// modifier and wired sequence.
						ReplacedObjects[result[i + enOffset]] = replacementPin;
						result[i + enOffset] = replacementPin;
					}
				}
			}
			return result;
		}

		private Output[] GetOutputs(Block existingBlock)
		{
			// Shallow copy, so the existing block's array is left untouched.
			Output[] result = (Output[])existingBlock.Outputs.Clone();
			if (_newOutputPinNames != null)
			{
				// Mirrors GetInputs, skipping ENO when Eno is set and keeping each pin's
				// OutVariable.
				int enoOffset = existingBlock.Eno ? 1 : 0;
				for (Int32 i = 0; i < result.Length - enoOffset && i < _newOutputPinNames.Length; ++i)
				{
					if (_newOutputPinNames[i] != null)
					{
						Output replacementPin = new Output(
							new Pin(_newOutputPinNames[i], result[i + enoOffset].Pin.Modifier),
							result[i + enoOffset].OutVariable);
						ReplacedObjects[result[i + enoOffset]] = replacementPin;
						result[i + enoOffset] = replacementPin;
					}
				}
			}
			return result;
		}
	}
}
