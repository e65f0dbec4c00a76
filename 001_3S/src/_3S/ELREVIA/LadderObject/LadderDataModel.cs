using System.Diagnostics;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;

namespace _3S.ELREVIA.LadderObject
{
	/// <summary>
	/// The primary data structure of a ladder program.
	/// Contains a sequence of networks.
	/// </summary>
	[DebuggerDisplay("Model with {Networks.Length} network(s)")]
	[ReleasedClass]
	public class LadderDataModel
	{
		/// <summary>Constructor.</summary>
		/// <param name="networks">The array of networks.</param>
		public LadderDataModel(Network[] networks)
		{
			// Null networks are dropped and a null array becomes empty, so Networks is never null
			// and holds no null entries.
			Networks = ArraySanitizer.SanitizeArray(networks);
		}

		/// <summary>The array of networks.</summary>
		public Network[] Networks { get; }
	}
}
