using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Information that is specific for operands of contacts and coils.
	/// </summary>
	[ReleasedInterface]
	public interface IOperandSymbolInformation {
		/// <summary>
		/// Gets the comment for the operand.
		/// </summary>
		string Comment { get; }

		/// <summary>
		/// Gets the address for the operand.
		/// </summary>
		string Address { get; }
	}
}
