/*
 * Checks, on real GDI+ drawing, the rules the ladder editor's painting rests on: how the text
 * measurement service fits text, how zoom and scroll move the painted control, and the marks that
 * selection and hover leave. Each test paints a model with the statically imported Paint and
 * Snapshot helpers and then compares bitmaps pixel by pixel, using PaintBounds and Changed as its
 * probes. After each control call, Application.DoEvents processes the queued messages before the
 * snapshot is taken.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderEditor;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject.Layout;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Editor.EditorJobsTests;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>The rules the editor's jobs rest on: measuring texts, zoom and scroll, selection and hover.</summary>
	public class EditorRulesTests
	{
		/// <summary>
		/// With no limits "switch the motor" stays on one line, and that width plus one pixel
		/// becomes the wrap width. "on" then wraps and the "\n" pushes "now" to a third line, so
		/// the widest line gives the width and three line heights give the height.
		/// </summary>
		[Fact]
		public void TextsBreakAtSpacesKeepTheirLineBreaksAndStopAtTheHeight()
		{
			// The 10×10 bitmap only supplies a Graphics to measure with; nothing is drawn on it.
			using (var bitmap = new Bitmap(10, 10))
			using (var graphics = Graphics.FromImage(bitmap))
			using (var font = new Font(FontFamily.GenericSansSerif, 9f))
			{
				var tms = new TextMeasurementService(graphics, font);
				tms.FitText("switch the motor", null, null, null, out _, out var maxWidth, out _);
				tms.FitText("switch the motor on\nnow", maxWidth + 1, null, null, out var lines, out var width, out var height);
				Assert.Equal(new[] { "switch the motor", "on", "now" }, lines);
				Assert.Equal(maxWidth, width);
				Assert.Equal(3 * tms.LineHeight, height);

				// A word with no spaces is never split, even at one average character of allowed
				// width, and a 1.5-line height still admits its single line.
				tms.FitText("emergency_stop_of_the_line", tms.AverageCharWidth, 1.5f * tms.LineHeight, null, out lines, out _, out height);
				Assert.Equal(new[] { "emergency_stop_of_the_line" }, lines);
				// "a b c" would wrap into three lines, but the 1.5-line height admits only one
				// whole line, so fitting stops after "a".
				tms.FitText("a b c", tms.AverageCharWidth, 1.5f * tms.LineHeight, null, out lines, out _, out height);
				Assert.Equal(new[] { "a" }, lines);
				Assert.Equal(tms.LineHeight, height);
			}
		}

		/// <summary>
		/// Right and Bottom are the furthest non-white column and row, taken separately; Left and
		/// Top stay 0, and a blank bitmap gives an empty rectangle.
		/// </summary>
		private static Rectangle PaintBounds(Bitmap bitmap)
		{
			int right = 0, bottom = 0;
			for (int x = 0; x < bitmap.Width; x++)
				for (int y = 0; y < bitmap.Height; y++)
					if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
					{
						right = System.Math.Max(right, x);
						bottom = System.Math.Max(bottom, y);
					}
			return Rectangle.FromLTRB(0, 0, right, bottom);
		}

		/// <summary>
		/// One wheel step should scale the paint by about 1.25, with ±3 pixels of rounding slack:
		/// ink ending at row 200 must end between rows 247 and 253.
		/// </summary>
		[Fact]
		public void ZoomScalesThePaintAndScrollingShiftsIt()
		{
			using (var before = Paint(TwoNetworks(), out var control, out var form))
			using (form)
			{
				control.ZoomHandler.ZoomByMouseWheel(1);
				Application.DoEvents();
				using (var zoomed = Snapshot(control))
					Assert.InRange(PaintBounds(zoomed).Bottom, 1.25f * PaintBounds(before).Bottom - 3, 1.25f * PaintBounds(before).Bottom + 3);
			}

			using (var top = Paint(TwoNetworks(), out var control, out var form, height: 250))
			using (form)
			{
				// Scrolling down 100 should shift the picture up 100, so row y+100 before the
				// scroll must equal row y after it.
				control.AutoScrollPosition = new Point(0, 100);
				Application.DoEvents();
				using (var scrolled = Snapshot(control))
				{
					// Only rows that carry ink are compared, and NotEmpty keeps two blank images
					// from passing. The rightmost 20 columns are left out.
					var rows = Enumerable.Range(0, top.Height - 100).Where(y => Enumerable.Range(0, top.Width).Any(x => top.GetPixel(x, y + 100).ToArgb() != Color.White.ToArgb())).ToArray();
					Assert.NotEmpty(rows);
					Assert.All(rows, y => Assert.True(Enumerable.Range(0, top.Width - 20).All(x => top.GetPixel(x, y + 100) == scrolled.GetPixel(x, y)), "row " + y));
				}
			}
		}

		[Fact]
		public void SelectionAndHoverArePaintedOverTheirElement()
		{
			using (var before = Paint(TwoNetworks(), out var control, out var form))
			using (form)
			{
				// TwoNetworks holds four contacts, so indexes 0 to 3 exist; each entry pairs a
				// laid-out element with its bounds.
				var contacts = Shown(control.CurrentLayout, PointF.Empty).Where(s => s.Key.RenderingAttributes.Glyph() == RenderingAttributes.Glyph.Contact).ToArray();
				var selected = contacts[1];
				var hovered = contacts[3];
				control.SetSelectedPaths(new[] { selected.Key.Path });
				// Hover is driven by a buttonless mouse event at the rounded centre of the hovered
				// contact.
				var center = Point.Round(new PointF(hovered.Value.X + hovered.Value.Width / 2, hovered.Value.Y + hovered.Value.Height / 2));
				control.UpdatedHoveredElement(new MouseEventArgs(MouseButtons.None, 0, center.X, center.Y, 0));
				Application.DoEvents();
				using (var after = Snapshot(control))
				{
					Assert.True(Changed(before, after, selected.Value));
					Assert.True(Changed(before, after, hovered.Value));
					Assert.False(Changed(before, after, contacts[0].Value));
				}
			}
		}

		/// <summary>
		/// True once any pixel in the rounded rectangle differs; the rectangle must lie inside both
		/// bitmaps, because GetPixel throws outside them.
		/// </summary>
		private static bool Changed(Bitmap before, Bitmap after, RectangleF rect)
		{
			var r = Rectangle.Round(rect);
			return Enumerable.Range(r.Left, r.Width).Any(x => Enumerable.Range(r.Top, r.Height).Any(y => before.GetPixel(x, y) != after.GetPixel(x, y)));
		}
	}
}
