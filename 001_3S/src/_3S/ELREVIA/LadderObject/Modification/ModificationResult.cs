using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
	/// <summary>Object holding the result of modification services.</summary>
	[ReleasedClass]
	public sealed class ModificationResult
	{
		/// <summary>Constructor.</summary>
		/// <param name="dataModel">The modified data model.</param>
		/// <param name="identificationModel">The modified identification model.</param>
		/// <param name="affectedPaths">The paths affected by the modification.</param>
		public ModificationResult(LadderDataModel dataModel, IIdentificationModel identificationModel, ILadderPath[] affectedPaths)
		{
			// All three arguments are required; null throws ArgumentNullException naming the
			// parameter.
			DataModel = dataModel ?? throw new ArgumentNullException("dataModel");
			IdentificationModel = identificationModel ?? throw new ArgumentNullException("identificationModel");
			// An empty array is allowed and stands for no affected paths.
			AffectedPaths = affectedPaths ?? throw new ArgumentNullException("affectedPaths");
		}

		/// <summary>The modified data model.</summary>
		public LadderDataModel DataModel { get; }

		/// <summary>The modified identification model.</summary>
		public IIdentificationModel IdentificationModel { get; }

		/// <summary>The paths affected by modification.</summary>
		public ILadderPath[] AffectedPaths { get; }
	}
}
