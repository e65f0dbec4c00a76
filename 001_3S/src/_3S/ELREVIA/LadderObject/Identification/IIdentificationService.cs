using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Identification
{
	/// <summary>Service interface for the identification service.</summary>
	[ReleasedInterface]
	public interface IIdentificationService
	{
		/// <summary>Creates an <see cref="IIdentificationModel"/> for a given data model.</summary>
		/// <param name="dataModel">The data model.</param>
		/// <param name="networkWhitelist">If not null, the identification model only includes the networks from the whitelist.</param>
		/// <returns>The identification model.</returns>
		IIdentificationModel CreateIdentificationModel(LadderDataModel dataModel, IEnumerable<Network> networkWhitelist = default(IEnumerable<Network>));

		/// <summary>Creates a path instance with the given network ID and element path.</summary>
		/// <param name="networkId">The network ID to use for the path.</param>
		/// <param name="elementPath">The element path to use for the path.</param>
		/// <returns>The path.</returns>
		ILadderPath CreatePath(string networkId, params ushort[] elementPath);

		/// <summary>Parses a path from a string representation.</summary>
		/// <param name="spec">The string specification to parse.</param>
		/// <returns>The path.</returns>
		/// <exception cref="System.FormatException">Invalid string specification format.</exception>
		ILadderPath ParsePath(string spec);
	}
}
