using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout {
	/// <summary>
	/// Interface for the layout service.
	/// </summary>
	[ReleasedInterface]
	public interface ILayoutService {
		/// <summary>
		/// Builds the layout for a ladder data model.
		/// </summary>
		/// <param name="dataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="tms">A text measurement service instance.</param>
		/// <param name="mods">CRC checksums for updating layout for changed text</param>
		/// <param name="options">The layouting options.</param>
		/// <param name="locus">The locus.</param>
		/// <param name="editorId">The Id of the editor.</param>
        /// <param name="onlineAppLocus">online application locus</param>
        /// <param name="updateNavigation">set false to suppress unnecessary updates of navigation and view labels; true by default</param>
		/// <returns>The layouted network.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S107:Methods should not have too many parameters", Justification = "Layouters typically require a lot of parameters")]
        ILayoutElementBase GetLayout(LadderDataModel dataModel, IIdentificationModel identificationModel, ITextMeasurementService tms, IMods mods, LayoutOptions options, ILocus locus, string editorId, ILocus onlineAppLocus, bool updateNavigation);

		/// <summary>
		/// Builds the layout for a ladder data model.
		/// </summary>
		/// <param name="dataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="tms">A text measurement service instance.</param>
		/// <param name="options">The layouting options.</param>
		/// <param name="existingDataModel">The data model of the already layouted layout (null is also allowed).</param>
		/// <param name="existingLayout">An already layouted layout (null is also allowed).</param>
		/// <param name="locus">The locus.</param>
		/// <param name="editorId">The Id of the editor.</param>
		/// <returns>The layouted network.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S107:Methods should not have too many parameters", Justification = "Layouters typically require a lot of parameters")]
        ILayoutElementBase GetLayout(LadderDataModel dataModel, IIdentificationModel identificationModel, ITextMeasurementService tms, LayoutOptions options, LadderDataModel existingDataModel, ILayoutElementBase existingLayout, ILocus locus, string editorId);

		/// <summary>
		/// Searches for the element overlapping a given point.
		/// </summary>
		/// <param name="layout">The layout to search in.</param>
		/// <param name="x">The x-position in the coordinate system of the layout.</param>
		/// <param name="y">The y-position in the coordinate system of the layout.</param>
		/// <returns>All elements overlapping the given point hierarchally sorted (outermost first).</returns>
		IEnumerable<ILayoutElementBase> Find(ILayoutElementBase layout, float x, float y);

		/// <summary>
		/// Searches for the given components in a layout tree.
		/// </summary>
		/// <param name="layout">The layout to search in.</param>
		/// <param name="itemsToFind">The layout element paths to find.</param>
		/// <param name="skipPositions">Check this to skip positions and search only for the rest of the paths.</param>
		/// <param name="absPositions">Absolute positions of the found elements.</param>
		/// <returns>The components matching the given list (null items if not matching).</returns>
		IEnumerable<ILayoutElementBase> Find(ILayoutElementBase layout, ILadderPath[] itemsToFind, bool skipPositions, out IDictionary<ILayoutElementBase, FloatPair> absPositions);

		/// <summary>
		/// Searches for the element overlapping a given point.
		/// Adds up all offsets so that absolute element positions are returned.
		/// </summary>
		/// <param name="layout">The layout to search in.</param>
		/// <param name="x">The x-position in the coordinate system of the root element.</param>
		/// <param name="y">The y-position in the coordinate system of the root element.</param>
		/// <param name="absX">The absolute x-position of the element found.</param>
		/// <param name="absY">The absolute y-position of the element found.</param>
		/// <returns>All elements overlapping the given point hierarchally sorted (outermost first) with absolute (root-relative) position.</returns>
		IEnumerable<ILayoutElementBase> FindAbsolute(ILayoutElementBase layout, float x, float y, out float absX, out float absY);

		/// <summary>
		/// get path to a successor element if it exists, default Path you need to3 navigate to in direction to the element, if not
		/// Determines if currently a path above the current path of the layoutController is reached while navigating
		/// </summary>
		/// <param name="identificationModel"></param>
		/// <param name="navigationParams"></param>
		/// <param name="defaultElementPath"></param>
		/// <param name="otherObject"></param>
		/// <param name="boundsReached"></param>
		/// <returns></returns>
		ILadderPath GetPathOfNextNavigationElement(IIdentificationModel identificationModel, NavigationParams navigationParams, out ILadderPath defaultElementPath, out bool otherObject, out bool boundsReached);
	}
}
