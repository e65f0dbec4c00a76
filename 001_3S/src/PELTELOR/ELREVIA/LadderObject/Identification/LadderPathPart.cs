using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Identification {
	/// <summary>
	///-- Identification/LadderPath of Python-version --
	/// Child ladder elements with a single instance (e.g. a label)
	///    -> no special visual representation will follow the following rules:
	///       * at least 1 step
	///       * a maximum of "LP":"ExpectedSteps" steps + the identifying part --> MaxDepth = "LP":"ExpectedSteps" + 1
	///       * if its mandatory, than >= No steps! --> MinDepth = 0
	///       
	/// Child ladder elements with a collection attribute (e.g. additional inputs)
	///    -> identifier inside the "visual representation" (for contact, that its output/input etc.)
	///       then according to the count of inputs is extended on step
	///       * at least 2 steps
	///       * a maximum of "LP":"ExpectedSteps" + 1 steps + the identifying part --> MaxDepth = "LP":"ExpectedSteps" + 2
	///       * if its mandatory, than at least 1 steps! --> MinDepth = 1
	///       
	/// Child ladder elements with a collection attribute in a child element (e.g. comment a box)
	///    -> identifier inside the "visual representation" (for network, that its a comment etc.),
	///       the network itself is a collection of ladder elements (boxes, contacts etc.)
	///       then according to the count of inputs is extended on step
	///       * at least 3 steps
	///       * a maximum of "LP":"ExpectedSteps" + 2 steps + the identifying part --> MaxDepth = "LP":"ExpectedSteps" + 3
	///       * if its mandatory, than at least No steps! --> MinDepth = 0
	/// </summary>
	public enum LadderPathPart : byte {
		/// <summary>
		/// None is 0, so a default-initialised LadderPathPart holds it. The underlying type is
		/// byte, so every member has to stay within 0 to 255.
		/// </summary>
		[ReleasedEnumMember] None = 0,

		/// <summary>
		/// The model itself uses 1.
		/// </summary>
		[ReleasedEnumMember] Model = 1,

		/// <summary>
		/// Each element kind has its own block of ten values. Network parts use 10 to 16.
		/// </summary>
		[ReleasedEnumMember] NetworkNumber = 10,
		[ReleasedEnumMember] NetworkTitle = 11,
		[ReleasedEnumMember] NetworkComment = 12,
		[ReleasedEnumMember] NetworkLabel = 13,
		[ReleasedEnumMember] NetworkSymbolArea = 14,
		[ReleasedEnumMember] NetworkPowerRail = 15,
		[ReleasedEnumMember] Network = 16,

		/// <summary>
		/// Operand parts use 20 to 24.
		/// </summary>
		[ReleasedEnumMember] OperandSymbol = 20,
		[ReleasedEnumMember] OperandExpression = 21,
		[ReleasedEnumMember] OperandComment = 22,
		[ReleasedEnumMember] OperandSymbolComment = 23,
		[ReleasedEnumMember] OperandAddress = 24,

		[ReleasedEnumMember] JumpTarget = 30,

		[ReleasedEnumMember] ReturnText = 40,
		[ReleasedEnumMember] Negation = 41,

		/// <summary>
		/// Block parts use 50 to 58. Nothing is declared at 57.
		/// </summary>
		[ReleasedEnumMember] BlockInner = 50,
		[ReleasedEnumMember] BlockType = 51,
		[ReleasedEnumMember] BlockInput = 52,
		[ReleasedEnumMember] BlockInputPinName = 53,
		[ReleasedEnumMember] BlockOutput = 54,
		[ReleasedEnumMember] BlockOutputPinName = 55,
		[ReleasedEnumMember] BlockBitmap = 56,
		[ReleasedEnumMember] BlockSTCode = 58,

		/// <summary>
		/// Values 60 to 69 form their own block, separate from the parts of any one element.
		/// </summary>
		[ReleasedEnumMember] Before = 60,
		[ReleasedEnumMember] Above = 61,
		[ReleasedEnumMember] Below = 62,
		[ReleasedEnumMember] Last = 63,
		[ReleasedEnumMember] LeftGap = 65,
		[ReleasedEnumMember] NetworkStack = 66,
		[ReleasedEnumMember] InputPosition = 67,
		[ReleasedEnumMember] OutputPosition = 68,
		[ReleasedEnumMember] EnablePosition = 69,

		/// <summary>
		/// Monitoring parts use the 70s.
		/// </summary>
		[ReleasedEnumMember] MonitoringText = 70,
		[ReleasedEnumMember] MonitoringBreakpoint = 71,

		/// <summary>
		/// Parallel parts use the 80s.
		/// </summary>
		[ReleasedEnumMember] Closing = 81,
	}
}
