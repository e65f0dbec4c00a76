/*
 * Checks monitoring and printing rules through an editor driver over the five-network model. These
 * cover unforcing, how a breakpoint shows its state and that it goes away when offline, the values
 * at login, and paging for a tall network and an empty model. The example host puts the editor
 * online, and the online and breakpoint managers change its state. Application.DoEvents runs
 * before each snapshot is read.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ELREVIA.LadderObject;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Editor.EditorDriver;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>The rules that monitoring and printing rest on.</summary>
	public class OnlineAndPrintRulesTests
	{
		/// <summary>
		/// Counts pixels of exactly this colour in the rounded area; the area is not clipped, so it
		/// must lie inside the bitmap.
		/// </summary>
		private static int Count(Bitmap bitmap, RectangleF area, Color color)
		{
			var rect = Rectangle.Round(area);
			return Enumerable.Range(rect.Left, rect.Width).Sum(x => Enumerable.Range(rect.Top, rect.Height).Count(y => bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()));
		}

		[Fact]
		public void UnforcingKeepsTheValueAndBreakpointsShowTheirStateOnlyOnline()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				var app = Example.Host.GoOnline(ld.Editor);
				// The value is written as forced. Preparing Unforce and writing must clear the
				// force but keep 7.
				OnlineManager.Instance.SetValue(app, "sum", 7, forced: true);
				var sum = OnlineManager.Instance.Watches.Last(w => w.Expression.ToString() == "sum");
				sum.PreparedValue = PreparedValues.Unforce;
				OnlineManager.Instance.WritePreparedValues(false);
				Assert.Equal(7, sum.Value);
				Assert.False(sum.Forced);

				var identification = ld.Editor.GetImplementationObject(false).IdentificationModel;
				var position = identification.GetPositionId(identification.GetObject(P("n1")));
				var breakpoint = BPManager.Instance.SetBreakpoint(app, ld.Editor.ProjectHandle, ld.Editor.ObjectGuid, position);
				// The count of this red over n1's breakpoint mark is the yardstick: disabling must
				// thin the mark without removing it.
				var red = Color.FromArgb(200, 0, 0);
				// Pumps messages first so the count reflects the latest breakpoint change.
				int Red() { Application.DoEvents(); using (var b = EditorJobsTests.Snapshot(ld.Control)) return Count(b, ld.Bounds("n1#MonitoringBreakpoint"), red); }
				var enabled = Red();
				BPManager.Instance.ChangeBreakpoint(breakpoint, false, false);
				var disabled = Red();
				Assert.True(disabled > 0 && disabled < enabled);
				BPManager.Instance.ChangeBreakpoint(breakpoint, true, true);
				Application.DoEvents();
				// After this change the mark must show a colour other than the breakpoint red.
				using (var hit = EditorJobsTests.Snapshot(ld.Control))
					Assert.True(Count(hit, ld.Bounds("n1#MonitoringBreakpoint"), Color.FromArgb(255, 200, 0)) > 0);

				// A fresh OnlineState must leave no element at n1's breakpoint path, so the mark
				// exists only while online.
				ld.Editor.OnlineState = new PELTELOR.ElreVia.OnlineUI.OnlineState();
				Assert.Empty(LadderEditor.APEnvironment.LayoutService.Find(ld.Control.CurrentLayout, new[] { P("n1#MonitoringBreakpoint") }, false, out _)
					.Where(e => e.Path.Equals(P("n1#MonitoringBreakpoint"))));
			}
		}

		[Fact]
		public void AtLoginTheVariablesHoldTheirInitialValuesSoABooleanCanBePreparedAndWritten()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				// Login alone, with no SetValue, must give start false and sum 0. The double click
				// then prepares the opposite of false, which the write makes true.
				Example.Host.GoOnline(ld.Editor);
				Application.DoEvents();
				OnlineVarRef Watch(string expression) => OnlineManager.Instance.Watches.Last(w => w.Expression.ToString() == expression);
				Assert.Equal(false, Watch("start").Value);
				Assert.Equal(0, Watch("sum").Value);
				ld.Click("n1/0/0/0#MonitoringText", clicks: 2);
				OnlineManager.Instance.WritePreparedValues(false);
				Assert.Equal(true, Watch("start").Value);
			}
		}

		[Fact]
		public void ANetworkTallerThanAPageGoesOnOverThePagesAndAnEmptyObjectPrintsOnePage()
		{
			// Twelve parallel contacts make one network taller than the 160 points a 200-high page
			// has inside its 20-point margins.
			var tall = new Network("t", "Tall", null, null, false, new Sequence(new ParallelClosed(
				Enumerable.Range(0, 12).Select(i => new Sequence(Contact("c" + i))).ToArray()), Coil("q")));
			using (var ld = new EditorDriver(new LadderDataModel(new[] { tall })))
				Assert.True(OnlineAndPrintJobsTests.Print(ld.Editor, 500, 200).Count >= 3);
			// The print loop always paints a first page, so with no networks it must stop after
			// exactly one.
			using (var ld = new EditorDriver(new LadderDataModel(new Network[0])))
				Assert.Single(OnlineAndPrintJobsTests.Print(ld.Editor, 500, 200));
		}
	}
}
