using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
	/// <summary>Immutable instance containing the state of an editor.</summary>
	[ReleasedClass]
	public sealed class EditorState
	{
		/// <summary>Indicator reference for no selection.</summary>
		public static readonly ILadderPath[] NoSelection = new ILadderPath[0];

		/// <summary>Indicator reference for no drop item.</summary>
		public static readonly ILadderPath NoDropPath = default(ILadderPath);

		/// <summary>Constructor.</summary>
		/// <param name="dataModel">Data model. null is not allowed.</param>
		/// <param name="identificationModel">Identification model. null is not allowed.</param>
		/// <param name="locus">Locus. null means no locus.</param>
		/// <param name="selection">Array of selected paths; null is not allowed, use <see cref="NoSelection"/> for no selection.</param>
		/// <param name="dropPath">The drop path for drag and drop operations.</param>
		public EditorState(LadderDataModel dataModel, IIdentificationModel identificationModel, ILocus locus, ILadderPath[] selection, ILadderPath dropPath) : this(dataModel, identificationModel, locus, selection, dropPath, KindOfEdit.Undefined)
		{ }

		/// <summary>Constructor.</summary>
		/// <param name="dataModel">Data model. null is not allowed.</param>
		/// <param name="identificationModel">Identification model. null is not allowed.</param>
		/// <param name="locus">Locus. null means no locus.</param>
		/// <param name="selection">Array of selected paths; null is not allowed, use <see cref="NoSelection"/> for no selection.</param>
		/// <param name="dropPath">The drop path for drag and drop operations.</param>
		/// <param name="kindOfEdit">Kind of edit expected when the state is loaded.</param>
		public EditorState(LadderDataModel dataModel, IIdentificationModel identificationModel, ILocus locus, ILadderPath[] selection, ILadderPath dropPath, KindOfEdit kindOfEdit)
		{
			// The data model, identification model and selection are required; the locus and drop
			// path may be null.
			DataModel = dataModel ?? throw new ArgumentNullException("dataModel");
			IdentificationModel = identificationModel ?? throw new ArgumentNullException("identificationModel");
			Locus = locus;
			// An empty selection must be given explicitly, for example as NoSelection; null
			// throws.
			Selection = selection ?? throw new ArgumentNullException("selection");
			// A null drop path means no drop target, matching NoDropPath, which is the default
			// value null.
			DropPath = dropPath;
			// The five-argument constructor passes KindOfEdit.Undefined here.
			KindOfEdit = kindOfEdit;
		}

		/// <summary>The data model.</summary>
		public LadderDataModel DataModel { get; }

		/// <summary>The identification model.</summary>
		public IIdentificationModel IdentificationModel { get; }

		/// <summary>The optional locus.</summary>
		public ILocus Locus { get; }

		/// <summary>The selection array.</summary>
		public ILadderPath[] Selection { get; }

		/// <summary>The drop location for drag and drop operations.</summary>
		public ILadderPath DropPath { get; }

		/// <summary>Kind of edit expected when the state is loaded.</summary>
		public KindOfEdit KindOfEdit { get; }
	}
}
