using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface of the symbol information service.
	/// </summary>
	[ReleasedInterface]
	public interface ISymbolInformationService {
		/// <summary>
		/// Gets the prototype block for the specified block type.
		/// </summary>
		/// <param name="blockType">The block type for which to get the prototype block.</param>
		/// <param name="locus">locus of caller</param>
		/// <returns>The prototype block defining the external appearance of the block.</returns>
		Block GetPrototypeBlock(string blockType, ILocus locus);

		/// <summary>
		/// Gets the call type for the specified block type.
		/// </summary>
		/// <param name="blockType">The block type for which to get the call type.</param>
		/// <param name="locus">locus of caller</param>
		/// <returns>The call type for the specified block type.</returns>
		Operator GetBlockCallType(string blockType, ILocus locus);

		/// <summary>
		/// Gets the icon for the specified block type.
		/// </summary>
		/// <param name="blockType">The block type for which to get the icon.</param>
		/// <param name="locus">locus of caller</param>
		/// <param name="outCommented">Indicates whether the output is commented (default = false).</param>
		/// <returns>The image for the specified block type.</returns>
		IImageContent GetBlockImage(string blockType, bool outCommented, ILocus locus);

		/// <summary>
		/// Gets the symbol information for the specified block type.
		/// </summary>
		/// <param name="blockType">The block type for which to retrieve symbol information.</param>
		/// <param name="locus">locus of caller</param>
		/// <returns>The symbol information for the specified block type.</returns>
		IBlockSymbolInformation GetBlockSymbolInformation(string blockType, ILocus locus);

		/// <summary>
		/// Gets the symbol information for the specified operand expression.
		/// </summary>
		/// <param name="operandExpression">The operand expression for which to retrieve symbol information.</param>
		/// <param name="locus">locus of caller</param>
		/// <returns>The symbol information for the specified operand expression.</returns>
		IOperandSymbolInformation GetOperandSymbolInformation(string operandExpression, ILocus locus);

		/// <summary>
		/// Gets the symbol information for the specified operator box operator.
		/// </summary>
		/// <param name="op">The operator for which to retrieve symbol information.</param>
		/// <returns>The symbol information for the specified operator.</returns>
		IOperatorInformation GetOperatorInformation(string op);

		/// <summary>
		/// Gets the type of item. Only used for contacts and coils.
		/// </summary>
		/// <param name="operandExpression">The operand expression.</param>
		/// <param name="path">Path to the item</param>
		/// <param name="identModel">The identification model of the application.</param>
		/// <param name="locus">locus of caller</param>
		/// <returns>The type of the specified item.</returns>
		string GetTypeOfItem(string operandExpression, ILadderPath path, IIdentificationModel identModel, ILocus locus);
	}
}
