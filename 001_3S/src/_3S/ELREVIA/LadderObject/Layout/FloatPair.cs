using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;

namespace _3S.ELREVIA.LadderObject.Layout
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
