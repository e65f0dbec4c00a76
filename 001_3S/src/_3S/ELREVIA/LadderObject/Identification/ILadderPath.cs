using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Identification
{
	/// <summary>Interface for ladder paths.</summary>
	[ReleasedInterface]
	public interface ILadderPath : IEquatable<ILadderPath>, IComparable<ILadderPath>
	{
		/// <summary>Identifier of network that this path relates to.</summary>
		string NetworkId { get; }

		/// <summary>Element path (list of zero or more sparse array indices) adressing an element within the network.</summary>
		ushort[] ElementPath { get; }

		/// <summary>Part of element the path adresses (element or block input or block output).</summary>
		LadderPathPart Part { get; }

		/// <summary>Returns the parent instance of this instance.</summary>
		/// <returns>The parent instance. May return this instance if <see cref="IsRoot"/> returns true.</returns>
		ILadderPath GetParent();

		/// <summary>Returns whether or not this path is from a network root.</summary>
		bool IsRoot();

		/// <summary>Returns a relative descendant path.</summary>
		/// <param name="relativeElementPath">The relative element path of the descendant within the relative network.</param>
		/// <returns>The relative.</returns>
		ILadderPath Descend(params ushort[] relativeElementPath);

		/// <summary>Returns a part-specific to the current part the same or a similar path.</summary>
		/// <param name="part">The part; <c>None</c> not valid.</param>
		/// <returns>The part-specific path.</returns>
		ILadderPath WithPart(LadderPathPart part);

		/// <summary>Returns a path of the same kind as this path but with the <see cref="LadderPathPart.None"/> part.</summary>
		/// <returns>The changed path.</returns>
		ILadderPath WithoutPart();

		/// <summary>Returns a value indicating whether this path refers to a descendant of a given ancestor path.</summary>
		/// <param name="ancestor">The potential ancestor to test against.</param>
		/// <returns>true if this instance refers to a strict descendant of the paths referred to by the ancestor path.</returns>
		bool IsDescendantOf(ILadderPath ancestor);

		/// <summary>Returns a path that points to the element or block input or block output <i>before</i> this one.</summary>
		/// <returns>The previous path.</returns>
		ILadderPath GetPrevious();

		/// <summary>Returns a path that points to the element or block input or block output <i>after</i> this one.</summary>
		/// <returns>The next path.</returns>
		ILadderPath GetNext();

		/// <summary>Returns an ILadderPath instance that is an ancestor of both this and a given instance.</summary>
		/// <param name="pathOther">The other path.</param>
		/// <returns>The common ancestor path instance.</returns>
		ILadderPath GetCommonAncestor(ILadderPath pathOther);
	}
}
