// Stand-in for the IDE framework: the breakpoint manager of the online applications. It keeps the breakpoints a
// caller sets and tells when one is set, cleared or changed; it talks to no device.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PELTELOR.ElreVia.Breakpoints
{
	public interface IBP
	{
		Guid ObjectGuid { get; }

		/// <summary>The position of the breakpoint in its object (see Utilities.PositionHelper).</summary>
		long Position { get; }

		bool IsEnabled { get; }

		bool IsHit { get; }
	}

	public class BPEventArgs : EventArgs
	{
		public BPEventArgs(IBP breakpoint) { Breakpoint = breakpoint; }

		public IBP Breakpoint { get; }
	}

	public interface IBreakpointHelper
	{
		Image GetBreakpointImage(IBP breakpoint);
	}

	public interface IBPManager3
	{
		event EventHandler<BPEventArgs> BreakpointSet;

		event EventHandler<BPEventArgs> BreakpointCleared;

		event EventHandler<BPEventArgs> BreakpointChanged;

		IBreakpointHelper CreateBreakpointHelper();
	}

	public interface IBPManager7 : IBPManager3
	{
		IBP[] GetBreakpoints(Guid applicationGuid, int nProjectHandle, Guid objectGuid);
	}

	/// <summary>The breakpoint manager: the breakpoints a caller set, in the order they were set.</summary>
	public sealed class BPManager : IBPManager7
	{
		/// <summary>The one of the running IDE.</summary>
		public static BPManager Instance { get; } = new BPManager();

		public sealed class Breakpoint : IBP
		{
			internal Breakpoint(Guid applicationGuid, int projectHandle, Guid objectGuid, long position)
			{
				ApplicationGuid = applicationGuid;
				ProjectHandle = projectHandle;
				ObjectGuid = objectGuid;
				Position = position;
				IsEnabled = true;
			}

			public Guid ApplicationGuid { get; }

			public int ProjectHandle { get; }

			public Guid ObjectGuid { get; }

			public long Position { get; }

			public bool IsEnabled { get; internal set; }

			public bool IsHit { get; internal set; }
		}

		/// <summary>The image of every breakpoint: a blank 16x16 placeholder, as the IDE's art is missing.</summary>
		private sealed class BreakpointHelper : IBreakpointHelper
		{
			public Image GetBreakpointImage(IBP breakpoint)
			{
				return new Bitmap(16, 16);
			}
		}

		private readonly List<Breakpoint> _breakpoints = new List<Breakpoint>();

		public event EventHandler<BPEventArgs> BreakpointSet;

		public event EventHandler<BPEventArgs> BreakpointCleared;

		public event EventHandler<BPEventArgs> BreakpointChanged;

		/// <summary>Sets an enabled breakpoint that is not hit, and raises BreakpointSet.</summary>
		public IBP SetBreakpoint(Guid applicationGuid, int projectHandle, Guid objectGuid, long position)
		{
			var breakpoint = new Breakpoint(applicationGuid, projectHandle, objectGuid, position);
			_breakpoints.Add(breakpoint);
			BreakpointSet?.Invoke(this, new BPEventArgs(breakpoint));
			return breakpoint;
		}

		public void ClearBreakpoint(IBP breakpoint)
		{
			if (_breakpoints.Remove(breakpoint as Breakpoint))
				BreakpointCleared?.Invoke(this, new BPEventArgs(breakpoint));
		}

		public void ChangeBreakpoint(IBP breakpoint, bool isEnabled, bool isHit)
		{
			if (!(breakpoint is Breakpoint known) || !_breakpoints.Contains(known))
				return;
			known.IsEnabled = isEnabled;
			known.IsHit = isHit;
			BreakpointChanged?.Invoke(this, new BPEventArgs(known));
		}

		public IBP[] GetBreakpoints(Guid applicationGuid, int nProjectHandle, Guid objectGuid)
		{
			return _breakpoints.Where(b => b.ApplicationGuid == applicationGuid && b.ProjectHandle == nProjectHandle && b.ObjectGuid == objectGuid)
				.ToArray<IBP>();
		}

		public IBreakpointHelper CreateBreakpointHelper()
		{
			return new BreakpointHelper();
		}
	}
}
