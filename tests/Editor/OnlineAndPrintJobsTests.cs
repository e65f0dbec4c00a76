using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Bookmarks;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.OnlineUI;
using static PELTELOR.ELREVIA.Tests.Editor.EditorDriver;
using Xunit;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>One test a job of the online editor and of printing, through the editor as the example host opens it.</summary>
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
		public void PrintingPutsTheNetworksOntoThePagesTheLoopAsksFor()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				var pages = Print(ld.Editor, 500, 300);
				// Five networks on pages of 260 points: two, two and one, each page breaking between networks.
				Assert.Equal(3, pages.Count);
				Assert.All(pages, page => Assert.True(Ink(page, 20, 280) > 100));
			}
		}

		private static int Count(Bitmap bitmap, Rectangle rect, Color color)
		{
			int count = 0;
			for (int x = Math.Max(0, rect.Left); x < Math.Min(bitmap.Width, rect.Right); x++)
				for (int y = Math.Max(0, rect.Top); y < Math.Min(bitmap.Height, rect.Bottom); y++)
					if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
						count++;
			return count;
		}

		private static readonly Color True = Color.FromArgb(0, 102, 204);
		private static readonly Color Breakpoint = Color.FromArgb(200, 0, 0);

		[Fact]
		public void OnlineTheEditorShowsValuesWritesThemAndDrawsBreakpointsAndBookmarks()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				// The host logs in; the device's variables take values.
				var app = Example.Host.GoOnline(ld.Editor);
				OnlineManager.Instance.SetValue(app, "start", true);
				OnlineManager.Instance.SetValue(app, "sum", 3);
				Application.DoEvents();
				Rectangle At(string path) => Rectangle.Round(ld.Bounds(path));
				using (var online = EditorJobsTests.Snapshot(ld.Control))
				{
					Assert.True(Count(online, At("n1/0/0/0#MonitoringText"), True) > 10);
					Assert.True(Count(online, At("n1/0/0"), True) > 10);
					Assert.Equal(0, Count(online, At("n1/0/1/0/0"), True));
				}

				// A double click prepares the opposite of a boolean value; the IDE's write command writes it.
				ld.Click("n1/0/0/0#MonitoringText", clicks: 2);
				OnlineManager.Instance.WritePreparedValues(false);
				Application.DoEvents();
				using (var written = EditorJobsTests.Snapshot(ld.Control))
					Assert.Equal(0, Count(written, At("n1/0/0"), True));

				// Any other value comes from the change/force value dialog; the force command forces it.
				ChangeForceValueService.NewValue = 42;
				ld.Click("n5/0/0/3/0/0#MonitoringText", clicks: 2);
				OnlineManager.Instance.WritePreparedValues(true);
				var sum = OnlineManager.Instance.Watches.Last(w => w.Expression.ToString() == "sum");
				Assert.Equal(42, sum.Value);
				Assert.True(sum.Forced);

				var network = ld.Editor.GetImplementationObject(false).IdentificationModel;
				var position = network.GetPositionId(network.GetObject(P("n2")));
				var breakpoint = BPManager.Instance.SetBreakpoint(app, ld.Editor.ProjectHandle, ld.Editor.ObjectGuid, position);
				BookmarkManager.Instance.SetBookmark(ld.Editor.ProjectHandle, ld.Editor.ObjectGuid, position);
				Application.DoEvents();
				using (var marked = EditorJobsTests.Snapshot(ld.Control))
				{
					Assert.True(Count(marked, At("n2#MonitoringBreakpoint"), Breakpoint) > 10);
					Assert.True(Count(marked, At("n2#NetworkSymbolArea"), Color.FromArgb(0, 120, 215)) > 5);
				}
				BPManager.Instance.ClearBreakpoint(breakpoint);
				Application.DoEvents();
				using (var cleared = EditorJobsTests.Snapshot(ld.Control))
					Assert.Equal(0, Count(cleared, At("n2#MonitoringBreakpoint"), Breakpoint));

				ld.Editor.OnlineState = new OnlineState();
				Assert.Null(ld.Control.InlineMonitoring);
				Assert.Empty(LadderEditor.APEnvironment.LayoutService.Find(ld.Control.CurrentLayout, new[] { P("n1/0/0/0#MonitoringText") }, false, out _)
					.Where(e => e.Path.Part == LadderObject.Identification.LadderPathPart.MonitoringText));
			}
		}

	}
}
