using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	/// <summary>
	/// Delegate that can be handed over to the ITextMeasurementService FitText(...) method to
	/// decide where breaks can occur.
	/// </summary>
	/// <param name="text">the text</param>
	/// <param name="breakPosition">the position to decide if a break is possible there</param>
	/// <returns>true if a break is possible there</returns>
	[ReleasedDelegate]
	public delegate bool CanBreakLineAtPositionDelegate(string text, int breakPosition);

	/// <summary>
	/// Interface of the text measurement service.
	/// </summary>
	[ReleasedInterface]
	public interface ITextMeasurementService {
		/// <summary>
		/// Gets the line height for the current text settings.
		/// </summary>
		float LineHeight { get; }

		/// <summary>
		/// Gets the average character width for the current text settings.
		/// </summary>
		float AverageCharWidth { get; }

		/// <summary>
		/// Fits the text into the given bounds.
		/// </summary>
		/// <param name="text">The text to fit.</param>
		/// <param name="maxWidth">The maximum width in pixels, if null, there's no width restriction.</param>
		/// <param name="maxHeight">The maximum height in pixels, if null, there's no height restriction.</param>
		/// <param name="canBreakLineAtPosition">The delegate that determines whether a line could possibly break at a position or not.</param>
		/// <param name="lines">The resulting text (line breaks inserted if necessary).</param>
		/// <param name="width">The real resulting width of the text.</param>
		/// <param name="height">The real resulting height of the text.</param>
		void FitText(string text, float? maxWidth, float? maxHeight, CanBreakLineAtPositionDelegate canBreakLineAtPosition, out string[] lines, out float width, out float height);
	}
}
