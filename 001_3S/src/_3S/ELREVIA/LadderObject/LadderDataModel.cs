using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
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
