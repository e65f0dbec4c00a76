using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Information that is specific for blocks.
	/// </summary>
	[ReleasedInterface]
	public interface IBlockSymbolInformation {
		/// <summary>
		/// Gets the call type for the block (function invocation, method invocation, instantiation)
		/// </summary>
		Operator CallType { get; }

		/// <summary>
		/// Gets the inputs for the block
		/// </summary>
		IParameter[] Inputs { get; }

		/// <summary>
		/// Gets the outputs for the block
		/// </summary>
		IParameter[] Outputs { get; }
	}
}
