using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Information that is specific for operators of operator boxes.
	/// </summary>
	[ReleasedInterface]
	public interface IOperatorInformation {
		/// <summary>
		/// Gets the operator for the operator box.
		/// </summary>
		Operator Operator { get; }

		/// <summary>
		/// Indicates whether the operator is a comparison operator.
		/// </summary>
		bool IsComparisonOperator { get; }

		/// <summary>
		/// Gets the (expected) minimum input pin count for the operator box. 
		/// </summary>
		int MinInputPinCount { get; }

		/// <summary>
		/// Gets the (expected) maximum input pin count for the operator box. 
		/// </summary>
		int MaxInputPinCount { get; }

		/// <summary>
		/// Gets the from-Type of the operator box.
		/// </summary>
		string From { get; }

		/// <summary>
		/// Gets the to-Type of the operator box.
		/// </summary>
		string To { get; }
	}
}
