using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	/// <summary>Floating point x/y pair.</summary>
	[ReleasedClass]
	public sealed class FloatPair
	{
		/// <summary>X value.</summary>
		public float X { get; set; }

		/// <summary>Y value.</summary>
		public float Y { get; set; }
	}
}
