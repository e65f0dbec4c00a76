/*
 * Maps each ladder element's sub-part to a small per-type code kept in the top 4 bits of a 16-bit
 * offset; the low 12 bits hold a position inside that part. Decoding shifts the code out,
 * dispatches on the object's runtime type to an overload that reads the code through that type's
 * own enum, and returns the matching LadderPathPart with the low 12 bits. Encoding looks up the
 * object for the part-free path through the model and runs the same dispatch in reverse. Because
 * each type has its own enum, one code can stand for different parts on different types, so the
 * object is always needed to read it. Contact and Coil share one table, and ParallelOpen and
 * ParallelClosed share another.
 */
using PELTELOR.ELREVIA.LadderObject;
using System;
using System.Diagnostics;

namespace PELTELOR.ELREVIA.LadderObject.Identification {
	/// <summary>
	/// Stateless; every method is static and depends only on its arguments.
	/// </summary>
	static class LadderInternalPositionHelper {
		/// <summary>
		/// Splits a packed 16-bit offset into a part and an offset within that part, for an object
		/// already found by its position id. IdentificationModel.Convert calls it after that
		/// lookup.
		/// </summary>
		internal static LadderPathPart GetPathAndInternalOffset(object obj, short posOffset, out short externalOffset) {
			LadderPathPart part;
			// Casting to UInt16 first makes the shift logical. For 0x9000 (short -28672) this
			// yields 9, whereas shifting the sign-extended int would give -7. The result is always
			// 0 to 15.
			int shiftedPosOffset = (UInt16)posOffset >> 12;
			// A type pattern takes the first case that matches. If any listed type derives from
			// another listed type, the derived type must stay above its base.
			switch (obj) {
				case Network net: part = ConvertInternalPositionAndPart(net, shiftedPosOffset); break;
				case Operand op: part = ConvertInternalPositionAndPart(op, shiftedPosOffset); break;
				case Contact con: part = ConvertInternalPositionAndPart(con, shiftedPosOffset); break;
				case Coil coil: part = ConvertInternalPositionAndPart(coil, shiftedPosOffset); break;
				case Jump jmp: part = ConvertInternalPositionAndPart(jmp, shiftedPosOffset); break;
				case Return ret: part = ConvertInternalPositionAndPart(ret, shiftedPosOffset); break;
				case InVariable iv: part = ConvertInternalPositionAndPart(iv, shiftedPosOffset); break;
				case OutVariable ov: part = ConvertInternalPositionAndPart(ov, shiftedPosOffset); break;
				case Sequence seq: part = ConvertInternalPositionAndPart(seq, shiftedPosOffset); break;
				case ParallelOpen po: part = ConvertInternalPositionAndPart(po, shiftedPosOffset); break;
				case ParallelClosed pc: part = ConvertInternalPositionAndPart(pc, shiftedPosOffset); break;
				case Input input: part = ConvertInternalPositionAndPart(input, shiftedPosOffset); break;
				case Output output: part = ConvertInternalPositionAndPart(output, shiftedPosOffset); break;
				case Block block: part = ConvertInternalPositionAndPart(block, shiftedPosOffset); break;
				case StructuredTextBlock STBlock: part = ConvertInternalPositionAndPart(STBlock, shiftedPosOffset); break;
				case LadderDataModel model: part = ConvertInternalPositionAndPart(model, shiftedPosOffset); break;
				// Unlisted types, including null, get no part but still keep their low 12 bits.
				default: part = LadderPathPart.None; break;
			}
			// 4095 masks the low 12 bits, so 0x3005 decodes to code 3 and an offset of 5 within
			// the part.
			externalOffset = (short)(posOffset & 4095);
			return part;
		}

		/// <summary>
		/// Inverse of GetPathAndInternalOffset. The object is resolved through the model, so the
		/// part-free path must already have been added for its part to be encoded.
		/// </summary>
		internal static short GetExternalOffset(IIdentificationModel model, ILadderPath path, short offset) {
			// Only offsets from 0 to 4095 pass, because a set top nibble would overwrite the part
			// code. A negative short is sign-extended, its masked value is 0xF000, and it throws
			// too.
			if ((offset & 0xF000) > 0) {
				throw new ArgumentException("Offset may not be greater than the allowed 12 bits");
			}
			LadderPathPart partType = path.Part;
			ILadderPath pathWithoutPart = path.WithoutPart();
			// If the path is not registered, obj is null and no type pattern matches. The code
			// becomes 0, so the part is dropped without an error.
			object obj = model.GetObject(pathWithoutPart);
			UInt16 shiftedPosOffset;
			switch (obj) {
				case Network net: shiftedPosOffset = ConvertInternalPositionAndPart(net, partType); break;
				case Operand op: shiftedPosOffset = ConvertInternalPositionAndPart(op, partType); break;
				case Contact con: shiftedPosOffset = ConvertInternalPositionAndPart(con, partType); break;
				case Coil coil: shiftedPosOffset = ConvertInternalPositionAndPart(coil, partType); break;
				case Jump jmp: shiftedPosOffset = ConvertInternalPositionAndPart(jmp, partType); break;
				case Return ret: shiftedPosOffset = ConvertInternalPositionAndPart(ret, partType); break;
				case InVariable iv: shiftedPosOffset = ConvertInternalPositionAndPart(iv, partType); break;
				case OutVariable ov: shiftedPosOffset = ConvertInternalPositionAndPart(ov, partType); break;
				case Sequence seq: shiftedPosOffset = ConvertInternalPositionAndPart(seq, partType); break;
				case ParallelOpen po: shiftedPosOffset = ConvertInternalPositionAndPart(po, partType); break;
				case ParallelClosed pc: shiftedPosOffset = ConvertInternalPositionAndPart(pc, partType); break;
				case Input input: shiftedPosOffset = ConvertInternalPositionAndPart(input, partType); break;
				case Output output: shiftedPosOffset = ConvertInternalPositionAndPart(output, partType); break;
				case Block block: shiftedPosOffset = ConvertInternalPositionAndPart(block, partType); break;
				case StructuredTextBlock STBlock: shiftedPosOffset = ConvertInternalPositionAndPart(STBlock, partType); break;
				case LadderDataModel ldModel: shiftedPosOffset = ConvertInternalPositionAndPart(ldModel, partType); break;
				default: shiftedPosOffset = 0; break;
			}
			// Code 3 with offset 5 gives 0x3005. Codes of 8 or more set the sign bit and produce a
			// negative short, which the decoder's UInt16 cast reads back unchanged.
			return (short)((shiftedPosOffset << 12) | (offset & 4095));
		}

		/// <summary>
		/// The net is only asserted; the overload exists so the code is read through the Network
		/// enum. An int outside that enum's values is still a legal cast and falls to default.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Network net, int shiftedPosOffset) {
			Debug.Assert(net != null, "net may not be null");
			switch ((NetworkMappedLDPart)shiftedPosOffset) {
				case NetworkMappedLDPart.None:
					return LadderPathPart.None;
				case NetworkMappedLDPart.NetworkNumber:
					return LadderPathPart.NetworkNumber;
				case NetworkMappedLDPart.NetworkTitle:
					return LadderPathPart.NetworkTitle;
				case NetworkMappedLDPart.NetworkComment:
					return LadderPathPart.NetworkComment;
				case NetworkMappedLDPart.NetworkLabel:
					return LadderPathPart.NetworkLabel;
				case NetworkMappedLDPart.NetworkSymbolArea:
					return LadderPathPart.NetworkSymbolArea;
				case NetworkMappedLDPart.NetworkPowerRail:
					return LadderPathPart.NetworkPowerRail;
				case NetworkMappedLDPart.Before:
					return LadderPathPart.Before;
				case NetworkMappedLDPart.MonitoringBreakpoint:
					return LadderPathPart.MonitoringBreakpoint;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Any part that networks do not define, such as BlockType, encodes as the None code, so it
		/// decodes back as the bare network path.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Network net, LadderPathPart part) {
			Debug.Assert(net != null, "net may not be null");

			switch (part) {
				case LadderPathPart.NetworkNumber:
					return (UInt16)NetworkMappedLDPart.NetworkNumber;
				case LadderPathPart.NetworkTitle:
					return (UInt16)NetworkMappedLDPart.NetworkTitle;
				case LadderPathPart.NetworkComment:
					return (UInt16)NetworkMappedLDPart.NetworkComment;
				case LadderPathPart.NetworkLabel:
					return (UInt16)NetworkMappedLDPart.NetworkLabel;
				case LadderPathPart.NetworkSymbolArea:
					return (UInt16)NetworkMappedLDPart.NetworkSymbolArea;
				case LadderPathPart.NetworkPowerRail:
					return (UInt16)NetworkMappedLDPart.NetworkPowerRail;
				case LadderPathPart.Before:
					return (UInt16)NetworkMappedLDPart.Before;
				case LadderPathPart.MonitoringBreakpoint:
					return (UInt16)NetworkMappedLDPart.MonitoringBreakpoint;

				default:
					return (UInt16)NetworkMappedLDPart.None;
			}
		}

		/// <summary>
		/// Operand codes cover the symbol, expression, comment, address and monitoring parts. A
		/// None code and an unknown code both give no part.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Operand op, int shiftedPosOffset) {

			Debug.Assert(op != null, "op may not be null");

			switch ((OperandMappedLDPart)shiftedPosOffset) {
				case OperandMappedLDPart.None:
					return LadderPathPart.None;
				case OperandMappedLDPart.OperandSymbol:
					return LadderPathPart.OperandSymbol;
				case OperandMappedLDPart.OperandExpression:
					return LadderPathPart.OperandExpression;
				case OperandMappedLDPart.OperandComment:
					return LadderPathPart.OperandComment;
				case OperandMappedLDPart.OperandSymbolComment:
					return LadderPathPart.OperandSymbolComment;
				case OperandMappedLDPart.OperandAddress:
					return LadderPathPart.OperandAddress;
				case OperandMappedLDPart.MonitoringText:
					return LadderPathPart.MonitoringText;
				case OperandMappedLDPart.MonitoringBreakpoint:
					return LadderPathPart.MonitoringBreakpoint;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Parts not listed here, such as Before or Above, cannot be placed on an operand and
		/// encode as None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Operand op, LadderPathPart part) {

			Debug.Assert(op != null, "op may not be null");

			switch (part) {
				case LadderPathPart.OperandSymbol:
					return (UInt16)OperandMappedLDPart.OperandSymbol;
				case LadderPathPart.OperandExpression:
					return (UInt16)OperandMappedLDPart.OperandExpression;
				case LadderPathPart.OperandComment:
					return (UInt16)OperandMappedLDPart.OperandComment;
				case LadderPathPart.OperandSymbolComment:
					return (UInt16)OperandMappedLDPart.OperandSymbolComment;
				case LadderPathPart.OperandAddress:
					return (UInt16)OperandMappedLDPart.OperandAddress;
				case LadderPathPart.MonitoringText:
					return (UInt16)OperandMappedLDPart.MonitoringText;
				case LadderPathPart.MonitoringBreakpoint:
					return (UInt16)OperandMappedLDPart.MonitoringBreakpoint;
				default:
					return (UInt16)OperandMappedLDPart.None;
			}
		}

		/// <summary>
		/// Contacts and coils share ContactLikeMappedLDPart, so both accept only Before, Above and
		/// Below.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Contact con, int shiftedPosOffset) {
			Debug.Assert(con != null, "con may not be null");

			return ConvertInternalPositionAndPartContactLike(shiftedPosOffset);
		}

		/// <summary>
		/// Encoding goes through the shared contact-like table; the instance only selects the
		/// overload.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Contact con, LadderPathPart part) {
			Debug.Assert(con != null, "con may not be null");

			return ConvertInternalPositionAndPartContactLike(part);
		}

		/// <summary>
		/// Coils use the same table as contacts, so changing the contact-like mapping affects both
		/// element types.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Coil coil, int shiftedPosOffset) {
			Debug.Assert(coil != null, "coil may not be null");

			return ConvertInternalPositionAndPartContactLike(shiftedPosOffset);
		}

		/// <summary>
		/// Coil encoding also goes through the contact-like table.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Coil coil, LadderPathPart part) {
			Debug.Assert(coil != null, "coil may not be null");

			return ConvertInternalPositionAndPartContactLike(part);
		}

		/// <summary>
		/// Jumps add a JumpTarget part to the Before, Above and Below placements.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Jump jmp, int shiftedPosOffset) {
			Debug.Assert(jmp != null, "jmp may not be null");

			switch ((JumpMappedLDPart)shiftedPosOffset) {
				case JumpMappedLDPart.None:
					return LadderPathPart.None;
				case JumpMappedLDPart.JumpTarget:
					return LadderPathPart.JumpTarget;
				case JumpMappedLDPart.Before:
					return LadderPathPart.Before;
				case JumpMappedLDPart.Above:
					return LadderPathPart.Above;
				case JumpMappedLDPart.Below:
					return LadderPathPart.Below;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Unknown parts encode to the Jump None code, so a round trip returns the bare jump path.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Jump jmp, LadderPathPart part) {
			Debug.Assert(jmp != null, "jmp may not be null");

			switch (part) {
				case LadderPathPart.JumpTarget:
					return (UInt16)JumpMappedLDPart.JumpTarget;
				case LadderPathPart.Before:
					return (UInt16)JumpMappedLDPart.Before;
				case LadderPathPart.Above:
					return (UInt16)JumpMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)JumpMappedLDPart.Below;
				default:
					return (UInt16)JumpMappedLDPart.None;
			}
		}

		/// <summary>
		/// Returns mirror jumps, with ReturnText in place of JumpTarget, read through their own
		/// enum.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Return ret, int shiftedPosOffset) {
			Debug.Assert(ret != null, "ret may not be null");

			switch ((ReturnMappedLDPart)shiftedPosOffset) {
				case ReturnMappedLDPart.None:
					return LadderPathPart.None;
				case ReturnMappedLDPart.ReturnText:
					return LadderPathPart.ReturnText;
				case ReturnMappedLDPart.Before:
					return LadderPathPart.Before;
				case ReturnMappedLDPart.Above:
					return LadderPathPart.Above;
				case ReturnMappedLDPart.Below:
					return LadderPathPart.Below;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Encodes ReturnText and the three placements; all other parts collapse to None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Return ret, LadderPathPart part) {
			Debug.Assert(ret != null, "ret may not be null");

			switch (part) {
				case LadderPathPart.ReturnText:
					return (UInt16)ReturnMappedLDPart.ReturnText;
				case LadderPathPart.Before:
					return (UInt16)ReturnMappedLDPart.Before;
				case LadderPathPart.Above:
					return (UInt16)ReturnMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)ReturnMappedLDPart.Below;
				default:
					return (UInt16)ReturnMappedLDPart.None;
			}
		}

		/// <summary>
		/// Input variables expose no parts, so every part, valid elsewhere or not, is discarded on
		/// encode.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(InVariable iv, LadderPathPart part) {
			Debug.Assert(iv != null, "iv may not be null");
			return (UInt16)InVariableMappedLDPart.None;
		}

		/// <summary>
		/// Every code decodes to no part, which matches the encoder above.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(InVariable iv, int shiftedPosOffset) {
			Debug.Assert(iv != null, "iv may not be null");
			return LadderPathPart.None;
		}

		/// <summary>
		/// Output variables, unlike input variables, accept Before, Above and Below.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(OutVariable ov, int shiftedPosOffset) {
			Debug.Assert(ov != null, "ov may not be null");

			switch ((OutVariableMappedLDPart)shiftedPosOffset) {
				case OutVariableMappedLDPart.None:
					return LadderPathPart.None;
				case OutVariableMappedLDPart.Before:
					return LadderPathPart.Before;
				case OutVariableMappedLDPart.Above:
					return LadderPathPart.Above;
				case OutVariableMappedLDPart.Below:
					return LadderPathPart.Below;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Anything other than the three placements maps to the None code.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(OutVariable ov, LadderPathPart part) {
			Debug.Assert(ov != null, "ov may not be null");

			switch (part) {
				case LadderPathPart.Before:
					return (UInt16)OutVariableMappedLDPart.Before;
				case LadderPathPart.Above:
					return (UInt16)OutVariableMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)OutVariableMappedLDPart.Below;
				default:
					return (UInt16)OutVariableMappedLDPart.None;
			}
		}

		/// <summary>
		/// Sequences know only Last. Every other code, including ones valid for other types, gives
		/// no part.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Sequence seq, int shiftedPosOffset) {
			Debug.Assert(seq != null, "seq may not be null");

			switch ((SequenceMappedLDPart)shiftedPosOffset) {
				case SequenceMappedLDPart.None:
					return LadderPathPart.None;
				case SequenceMappedLDPart.Last:
					return LadderPathPart.Last;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Only Last survives encoding; for example, Before on a sequence is dropped.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Sequence seq, LadderPathPart part) {
			Debug.Assert(seq != null, "seq may not be null");

			if (part == LadderPathPart.Last) {
				return (UInt16)SequenceMappedLDPart.Last;
			}
			return (UInt16)SequenceMappedLDPart.None;
		}

		/// <summary>
		/// Both parallel kinds share ParallelsMappedLDPart, which allows Before and
		/// MonitoringBreakpoint.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(ParallelOpen po, int shiftedPosOffset) {
			Debug.Assert(po != null, "po may not be null");
			return ConvertInternalPositionAndPartParallels(shiftedPosOffset);
		}

		/// <summary>
		/// Delegates to the shared parallels encoder; the instance only selects the overload.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(ParallelOpen po, LadderPathPart part) {
			Debug.Assert(po != null, "po may not be null");
			return ConvertInternalPositionAndPartParallels(part);
		}

		/// <summary>
		/// Closing parallels decode through the same table as opening ones.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(ParallelClosed pc, int shiftedPosOffset) {
			Debug.Assert(pc != null, "pc may not be null");
			return ConvertInternalPositionAndPartParallels(shiftedPosOffset);
		}

		/// <summary>
		/// Encoding for closing parallels uses the same shared table, so its codes equal those of
		/// opening parallels.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(ParallelClosed pc, LadderPathPart part) {
			Debug.Assert(pc != null, "pc may not be null");
			return ConvertInternalPositionAndPartParallels(part);
		}

		/// <summary>
		/// Block inputs decode to the input itself, its pin name, or Before.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Input input, int shiftedPosOffset) {
			Debug.Assert(input != null, "input may not be null");

			switch ((InputMappedLDPart)shiftedPosOffset) {
				case InputMappedLDPart.None:
					return LadderPathPart.None;
				case InputMappedLDPart.BlockInput:
					return LadderPathPart.BlockInput;
				case InputMappedLDPart.BlockInputPinName:
					return LadderPathPart.BlockInputPinName;
				case InputMappedLDPart.Before:
					return LadderPathPart.Before;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Output parts and block-body parts encode as None on an input.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Input input, LadderPathPart part) {
			Debug.Assert(input != null, "input may not be null");

			switch (part) {
				case LadderPathPart.BlockInput:
					return (UInt16)InputMappedLDPart.BlockInput;
				case LadderPathPart.BlockInputPinName:
					return (UInt16)InputMappedLDPart.BlockInputPinName;
				case LadderPathPart.Before:
					return (UInt16)InputMappedLDPart.Before;
				default:
					return (UInt16)InputMappedLDPart.None;
			}
		}

		/// <summary>
		/// Output pins mirror input pins but use their own enum values.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Output output, int shiftedPosOffset) {
			Debug.Assert(output != null, "output may not be null");

			switch ((OutputMappedLDPart)shiftedPosOffset) {
				case OutputMappedLDPart.None:
					return LadderPathPart.None;
				case OutputMappedLDPart.BlockOutput:
					return LadderPathPart.BlockOutput;
				case OutputMappedLDPart.BlockOutputPinName:
					return LadderPathPart.BlockOutputPinName;
				case OutputMappedLDPart.Before:
					return LadderPathPart.Before;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Encodes the output, its pin name and Before; any other part becomes None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Output output, LadderPathPart part) {
			Debug.Assert(output != null, "output may not be null");

			switch (part) {
				case LadderPathPart.BlockOutput:
					return (UInt16)OutputMappedLDPart.BlockOutput;
				case LadderPathPart.BlockOutputPinName:
					return (UInt16)OutputMappedLDPart.BlockOutputPinName;
				case LadderPathPart.Before:
					return (UInt16)OutputMappedLDPart.Before;
				default:
					return (UInt16)OutputMappedLDPart.None;
			}
		}

		/// <summary>
		/// Block-body codes cover the type, inner area, bitmap, Above, Below and breakpoint; Before
		/// is not among them.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(Block block, int shiftedPosOffset) {
			Debug.Assert(block != null, "block may not be null");

			switch ((BlockMappedLDPart)shiftedPosOffset) {
				case BlockMappedLDPart.None:
					return LadderPathPart.None;
				case BlockMappedLDPart.BlockType:
					return LadderPathPart.BlockType;
				case BlockMappedLDPart.BlockInner:
					return LadderPathPart.BlockInner;
				case BlockMappedLDPart.BlockBitmap:
					return LadderPathPart.BlockBitmap;
				case BlockMappedLDPart.Above:
					return LadderPathPart.Above;
				case BlockMappedLDPart.Below:
					return LadderPathPart.Below;
				case BlockMappedLDPart.MonitoringBreakpoint:
					return LadderPathPart.MonitoringBreakpoint;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Before and the pin parts encode as None on a block.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(Block block, LadderPathPart part) {
			Debug.Assert(block != null, "block may not be null");

			switch (part) {
				case LadderPathPart.BlockType:
					return (UInt16)BlockMappedLDPart.BlockType;
				case LadderPathPart.BlockInner:
					return (UInt16)BlockMappedLDPart.BlockInner;
				case LadderPathPart.BlockBitmap:
					return (UInt16)BlockMappedLDPart.BlockBitmap;
				case LadderPathPart.Above:
					return (UInt16)BlockMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)BlockMappedLDPart.Below;
				case LadderPathPart.MonitoringBreakpoint:
					return (UInt16)BlockMappedLDPart.MonitoringBreakpoint;
				default:
					return (UInt16)BlockMappedLDPart.None;
			}
		}

		/// <summary>
		/// Structured text blocks decode their code area and the Above and Below placements.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(StructuredTextBlock STBlock, int shiftedPosOffset) {
			Debug.Assert(STBlock != null, "STBlock may not be null");

			switch ((StructuredTextBlockMappedLDPart)shiftedPosOffset) {
				case StructuredTextBlockMappedLDPart.None:
					return LadderPathPart.None;
				case StructuredTextBlockMappedLDPart.BlockSTCode:
					return LadderPathPart.BlockSTCode;
				case StructuredTextBlockMappedLDPart.Above:
					return LadderPathPart.Above;
				case StructuredTextBlockMappedLDPart.Below:
					return LadderPathPart.Below;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Any other part, including the graphical block parts such as BlockType, encodes as None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(StructuredTextBlock STBlock, LadderPathPart part) {
			Debug.Assert(STBlock != null, "STBlock may not be null");

			switch (part) {
				case LadderPathPart.BlockSTCode:
					return (UInt16)StructuredTextBlockMappedLDPart.BlockSTCode;
				case LadderPathPart.Above:
					return (UInt16)StructuredTextBlockMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)StructuredTextBlockMappedLDPart.Below;
				default:
					return (UInt16)StructuredTextBlockMappedLDPart.None;
			}
		}

		/// <summary>
		/// The whole data model knows only Last, read through its own enum.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPart(LadderDataModel model, int shiftedPosOffset) {
			Debug.Assert(model != null, "model may not be null");

			switch ((LadderDataModelMappedLDPart)shiftedPosOffset) {
				case LadderDataModelMappedLDPart.None:
					return LadderPathPart.None;
				case LadderDataModelMappedLDPart.Last:
					return LadderPathPart.Last;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Only Last is kept; every other part encodes as None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPart(LadderDataModel model, LadderPathPart part) {
			Debug.Assert(model != null, "model may not be null");
			if (part == LadderPathPart.Last) {
				return (UInt16)LadderDataModelMappedLDPart.Last;
			}
			return (UInt16)LadderDataModelMappedLDPart.None;
		}

		/// <summary>
		/// Shared decoder for Contact and Coil; an unknown code gives None.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPartContactLike(int shiftedPosOffset) {

			switch ((ContactLikeMappedLDPart)shiftedPosOffset) {
				case ContactLikeMappedLDPart.None:
					return LadderPathPart.None;
				case ContactLikeMappedLDPart.Before:
					return LadderPathPart.Before;
				case ContactLikeMappedLDPart.Above:
					return LadderPathPart.Above;
				case ContactLikeMappedLDPart.Below:
					return LadderPathPart.Below;
				default:
					return LadderPathPart.None;
			}

		}

		/// <summary>
		/// Shared encoder for Contact and Coil; parts other than Before, Above and Below give the
		/// None code.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPartContactLike(LadderPathPart part) {

			switch (part) {
				case LadderPathPart.Before:
					return (UInt16)ContactLikeMappedLDPart.Before;
				case LadderPathPart.Above:
					return (UInt16)ContactLikeMappedLDPart.Above;
				case LadderPathPart.Below:
					return (UInt16)ContactLikeMappedLDPart.Below;
				default:
					return (UInt16)ContactLikeMappedLDPart.None;
			}
		}

		/// <summary>
		/// Shared decoder for ParallelOpen and ParallelClosed; an unknown code gives None.
		/// </summary>
		static LadderPathPart ConvertInternalPositionAndPartParallels(int shiftedPosOffset) {

			switch ((ParallelsMappedLDPart)shiftedPosOffset) {
				case ParallelsMappedLDPart.None:
					return LadderPathPart.None;
				case ParallelsMappedLDPart.Before:
					return LadderPathPart.Before;
				case ParallelsMappedLDPart.MonitoringBreakpoint:
					return LadderPathPart.MonitoringBreakpoint;
				default:
					return LadderPathPart.None;
			}
		}

		/// <summary>
		/// Shared encoder for parallels. Above and Below are not accepted here and encode as None.
		/// </summary>
		static UInt16 ConvertInternalPositionAndPartParallels(LadderPathPart part) {

			switch (part) {
				case LadderPathPart.Before:
					return (UInt16)ParallelsMappedLDPart.Before;
				case LadderPathPart.MonitoringBreakpoint:
					return (UInt16)ParallelsMappedLDPart.MonitoringBreakpoint;
				default:
					return (UInt16)ParallelsMappedLDPart.None;
			}
		}
	}
}
