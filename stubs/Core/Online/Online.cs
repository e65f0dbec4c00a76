// Stand-in for the IDE framework: the online manager and the watches it makes over variable references. No device
// is behind them: a watch holds the state, value and forcing a caller writes into it, and raises Changed on each.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
	public enum VarRefState
	{
		NotInitialized,
		/// <summary>The value was read.</summary>
		Ok,
		/// <summary>The same state as Ok: the reference is valid, so a value can be prepared for it.</summary>
		Valid = Ok,
		StateNotImplemented,
	}

	/// <summary>The prepared values that are no value of the variable's type.</summary>
	public static class PreparedValues
	{
		public static readonly object Unforce = new object();

		public static readonly object UnforceAndRestore = new object();
	}

	public delegate void OnlineVarRefEventHandler(IOnlineVarRef onlineVarRef);

	/// <summary>A monitored variable reference.</summary>
	public interface IOnlineVarRef
	{
		event OnlineVarRefEventHandler Changed;

		IExpression2 Expression { get; }

		VarRefState State { get; }

		object Value { get; }

		bool Forced { get; }

		/// <summary>The value to write or force next, or one of PreparedValues; null for none.</summary>
		object PreparedValue { get; set; }

		void SuspendMonitoring();

		void ResumeMonitoring();

		void Release();
	}

	public interface IMonitoringExpression
	{
		IVarRef VarRef { get; }
	}

	public interface IOnlineVarRef6 : IOnlineVarRef
	{
		IMonitoringExpression GetMonitoringExpression();
	}

	public interface IOnlineManager
	{
		IOnlineVarRef CreateWatch(IVarRef varRef);
	}

	/// <summary>The online manager: each watch it made, in order, for a caller to write values into.</summary>
	public sealed class OnlineManager : IOnlineManager
	{
		public List<OnlineVarRef> Watches { get; } = new List<OnlineVarRef>();

		public IOnlineVarRef CreateWatch(IVarRef varRef)
		{
			var watch = new OnlineVarRef(varRef);
			Watches.Add(watch);
			return watch;
		}
	}

	/// <summary>A watch over a variable reference; it is its own monitoring expression.</summary>
	public sealed class OnlineVarRef : IOnlineVarRef6, IMonitoringExpression
	{
		private VarRefState _state;
		private object _value;
		private bool _forced;
		private object _preparedValue;

		public OnlineVarRef(IVarRef varRef)
		{
			VarRef = varRef;
		}

		public event OnlineVarRefEventHandler Changed;

		public IVarRef VarRef { get; }

		public IExpression2 Expression => VarRef?.WatchExpression;

		public VarRefState State { get => _state; set => Set(ref _state, value); }

		public object Value { get => _value; set => Set(ref _value, value); }

		public bool Forced { get => _forced; set => Set(ref _forced, value); }

		public object PreparedValue { get => _preparedValue; set => Set(ref _preparedValue, value); }

		public bool IsSuspended { get; private set; }

		public bool IsReleased { get; private set; }

		public void SuspendMonitoring() => IsSuspended = true;

		public void ResumeMonitoring() => IsSuspended = false;

		public void Release() => IsReleased = true;

		public IMonitoringExpression GetMonitoringExpression() => this;

		private void Set<T>(ref T field, T value)
		{
			field = value;
			Changed?.Invoke(this);
		}
	}
}
