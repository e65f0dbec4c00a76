using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.Printing;
using Xunit;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>One test a job of the online editor (E8) and of printing (E9), through the editor as the example host opens it.</summary>
	public class OnlineAndPrintJobsTests
	{
		/// <summary>The pages the IDE's print loop gets from the editor: pages of the given size with a margin of 20.</summary>
		internal static List<Bitmap> Print(LadderEditor.LadderEditor editor, int width, int height)
		{
			var painter = ((IPrintableEx)editor).CreatePrintPainter(0, 0);
			var pages = new List<Bitmap>();
			var more = true;
			while (more)
			{
				var page = new Bitmap(width, height);
				using (var g = Graphics.FromImage(page))
				{
					g.Clear(Color.White);
					more = painter.PaintPage(g, new Rectangle(20, 20, width - 40, height - 40), pages.Count);
				}
				pages.Add(page);
			}
			return pages;
		}

		private static int Ink(Bitmap page, int fromY, int toY)
		{
			int count = 0;
			for (int y = fromY; y < toY; y += 2)
				for (int x = 0; x < page.Width; x += 2)
					if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
						count++;
			return count;
		}

		[Fact]
		public void E9_PrintingPutsTheNetworksOntoThePagesTheLoopAsksFor()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				var pages = Print(ld.Editor, 500, 300);
				// Five networks on pages of 260 points: two, two and one, each page breaking between networks.
				Assert.Equal(3, pages.Count);
				Assert.All(pages, page => Assert.True(Ink(page, 20, 280) > 100));
			}
		}
	}
}
