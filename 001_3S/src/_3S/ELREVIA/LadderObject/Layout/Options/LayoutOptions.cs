using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Options
{
	/// <summary>Object containing options for the layout.</summary>
	[ReleasedClass]
	public sealed class LayoutOptions
	{
		/// <summary>Operand layout options.</summary>
		public OperandOptions Operands { get; } = new OperandOptions();

		/// <summary>Network layout options.</summary>
		public NetworkOptions Network { get; } = new NetworkOptions();

		/// <summary>Block layout options.</summary>
		public BlockOptions BlockOption { get; } = new BlockOptions();
	}
}
