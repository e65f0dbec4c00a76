using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>If power pushes through the Return, return immediately.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Return : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="negation"><c>true</c> means "Return if unset"; <c>false</c> means "Return if set".</param>
		public Return(bool negation)
		{
			// Negation is the only state; ToString always prints "<RETURN>" whatever its value.
			Negation = negation;
		}

		/// <summary>Return direction. <c>true</c> means "return if green isolator is unset"; <c>false</c> means "return if green isolator is set".</summary>
		public bool Negation { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		public override string ToString() { return "<RETURN>"; }
	}
}
