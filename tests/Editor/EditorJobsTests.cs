/*
 * Checks painting. It opens the editor on TwoNetworks, draws the control into a bitmap, walks the
 * layout tree for elements that show a glyph, text or a border, and tests that each one's
 * rectangle holds a pixel that is not white.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>One test a job of the editor, with the editor opened as the example host opens it.</summary>
	public class EditorJobsTests
	{
		/// <summary>The editor of the host in a shown form, its control, and a bitmap of what the control paints.</summary>
		internal static Bitmap Paint(LadderObject.LadderDataModel model, out LadderControl control, out EditorDriver form, int height = 700)
		{
			// The caller owns the form and the bitmap and disposes both, as the test does with
			// using.
			form = new EditorDriver(model, height);
			control = form.Control;
			return Snapshot(control);
		}

		internal static Bitmap Snapshot(Control control)
		{
			var bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		/// <summary>The elements that show something of their own, with their rectangles in the control.</summary>
		internal static IEnumerable<KeyValuePair<ILayoutElementBase, RectangleF>> Shown(ILayoutElementBase element, PointF origin)
		{
			// Element positions are relative to the parent, so origins add up down the tree: a
			// child at 5,5 in a parent at 10,20 lands at 15,25.
			var rect = new RectangleF(origin.X + element.X, origin.Y + element.Y, element.Width, element.Height);
			var glyph = element.RenderingAttributes.Glyph();
			// Contacts, coils, text elements with a non-blank line, and bordered containers whose
			// path names no part count as shown.
			if (glyph == RenderingAttributes.Glyph.Contact || glyph == RenderingAttributes.Glyph.Coil
				|| element is IStaticTextElement text && text.Lines.Any(line => line.Trim().Length > 0)
				|| element.RenderingAttributes.ContainsKey(RenderingAttributes.GraphicalElement.ContainerBorderEdges) && element.Path?.Part == LadderObject.Identification.LadderPathPart.None)
				yield return new KeyValuePair<ILayoutElementBase, RectangleF>(element, rect);
			// Children are walked with this element's corner as their origin, so nested elements
			// get control coordinates.
			if (element is IEnumerable<ILayoutElementBase> children)
				foreach (var child in children.SelectMany(child => Shown(child, rect.Location)))
					yield return child;
		}

		internal static bool HasPaint(Bitmap bitmap, RectangleF rect)
		{
			// Any pixel other than white counts. The bounds are cut to whole numbers, so a
			// rectangle narrower than a pixel may hold none and fail.
			var background = Color.White.ToArgb();
			for (int x = (int)rect.Left; x < (int)rect.Right; x++)
				for (int y = (int)rect.Top; y < (int)rect.Bottom; y++)
					if (bitmap.GetPixel(x, y).ToArgb() != background)
						return true;
			return false;
		}

		[Fact]
		public void TheHostsEditorPaintsEveryElementOfTwoNetworks()
		{
			using (var bitmap = Paint(TwoNetworks(), out var control, out var form))
			using (form)
			{
				var shown = Shown(control.CurrentLayout, PointF.Empty).ToArray();
				var texts = shown.Select(s => s.Key).OfType<IStaticTextElement>().SelectMany(t => t.Lines).ToArray();
				// Every text line shown must be one of these; not every one of these has to
				// appear.
				Assert.Subset(new HashSet<string>(texts), new HashSet<string> { "Start", "Motor on", "start", "b", "c", "motor", "Timer", "TON", "timer1", "IN", "PT", "Q", "ET", "T#5S", "elapsed", "lamp" });
				Assert.Equal(4, shown.Count(s => s.Key.RenderingAttributes.Glyph() == RenderingAttributes.Glyph.Contact));
				Assert.Equal(2, shown.Count(s => s.Key.RenderingAttributes.Glyph() == RenderingAttributes.Glyph.Coil));
				// Every shown element must have paint, and the message names the path of one that
				// has none.
				Assert.All(shown, s => Assert.True(HasPaint(bitmap, s.Value), s.Key.Path + " is not painted"));
			}
		}
	}
}
