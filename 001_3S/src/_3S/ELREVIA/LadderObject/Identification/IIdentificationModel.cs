using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Identification
{
	/// <summary>A map of ladder paths and ladder positions for a specific ladder data model.</summary>
	[ReleasedInterface]
	public interface IIdentificationModel
	{
		/// <summary>Returns the ladder path of an object that is part of the data model from which this instance was created.</summary>
		/// <param name="obj">The object.</param>
		/// <returns>The ladder path.</returns>
		/// <exception cref="ArgumentException"><c>object</c> is not part of the data model from which this instance was created.</exception>
		ILadderPath GetPath(object obj);

		/// <summary>Returns the position id of an object that is part of the data model from which this instance was created.</summary>
		/// <param name="obj">The object.</param>
		/// <returns>The id.</returns>
		/// <exception cref="ArgumentException"><c>object</c> is not part of the data model from which this instance was created.</exception>
		long GetPositionId(object obj);

		/// <summary>Returns the object in the data model with the specified path.</summary>
		/// <param name="path">The path.</param>
		/// <returns>The object.</returns>
		/// <exception cref="ArgumentException"><c>path</c> is not relative to the data model from which this instance was created.</exception>
		object GetObject(ILadderPath path);

		/// <summary>Returns the object in the data model with the specified identifier.</summary>
		/// <param name="position">The largom ladder position.</param>
		/// <returns>The object.</returns>
		/// <exception cref="ArgumentException"><c>position</c> is not relative to the data model from which this instance was created.</exception>
		object GetObject(long position);

		/// <summary>Converts a position to a path with a text offset.</summary>
		/// <param name="position">The large ladder position.</param>
		/// <param name="offset">The marker offset from the start of the textual representation of the referenced object.</param>
		/// <returns>The path.</returns>
		/// <exception cref="ArgumentException"><c>position</c> is not relative to the data model from which this instance was created.</exception>
		ILadderPath Convert(long position, out short offset);

		/// <summary>Converts a path with a text offset to a large ladder position.</summary>
		/// <param name="path">The path.</param>
		/// <param name="offset">The marker offset from the start of the textual representation of the referenced object.</param>
		/// <returns>The large ladder position.</returns>
		/// <exception cref="ArgumentException"><c>path</c> is not relative to the data model from which this instance was created.</exception>
		long Convert(ILadderPath path, short offset);
	}
}
