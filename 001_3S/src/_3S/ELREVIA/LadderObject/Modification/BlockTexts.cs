using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
	/// <summary>Immutable container record for all fields of a block in a ladder network.</summary>
	[ReleasedClass]
	public sealed class BlockTexts
	{
		/// <summary>Constructor.</summary>
		/// <param name="blockType">The block type. Either void/"" or compatible with built-in generic type such as NOT or ADD.</param>
		/// <param name="instance">The IEC expression for the instance operand.</param>
		/// <param name="instanceComment">The editorial comment for the instance operand.</param>
		/// <param name="inputPinNames">The array of input pin names to show.</param>
		/// <param name="outputPinNames">The array of output pin names to show.</param>
		public BlockTexts(string blockType, string instance, string instanceComment, string[] inputPinNames, string[] outputPinNames)
		{
			// Unlike the model elements, nothing is trimmed or null-defaulted here; null strings
			// and arrays are stored as passed.
			BlockType = blockType;
			Instance = instance;
			InstanceComment = instanceComment;
			// The arrays are stored by reference, so a caller that changes them later also changes
			// this record.
			InputPinNames = inputPinNames;
			OutputPinNames = outputPinNames;
		}

		/// <summary>Block type; might be either compatible with built-in generic name or any function block/function/method of the project.</summary>
		public string BlockType { get; }

		/// <summary>Operand containing the reference to a function block instance or the return value of a function.</summary>
		public string Instance { get; }

		/// <summary>The editorial comment of the instance operand.</summary>
		public string InstanceComment { get; }

		/// <summary>Input pin names.</summary>
		public string[] InputPinNames { get; }

		/// <summary>Output pin names.</summary>
		public string[] OutputPinNames { get; }
	}
}
