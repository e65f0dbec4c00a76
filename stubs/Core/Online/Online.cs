// Stand-in for the IDE framework: the online manager and the watches it makes over variable references. No device
// is behind them: a variable holds its initial value (FALSE, 0) until a caller writes a value or forces it, the
// watches of it read that and raise Changed on each change.
using System;
using System.Collections.Generic;
using System.Linq;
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

	/// <summary>
	/// The online manager: each watch it made, in order. No device is behind it: a variable holds its initial value
	/// until it takes the value a caller sets (or the prepared value the IDE writes), and every watch of that variable reads it.
	/// </summary>
	public sealed class OnlineManager : IOnlineManager
	{
		/// <summary>The one of the running IDE.</summary>
		public static OnlineManager Instance { get; } = new OnlineManager();

		private readonly Dictionary<Tuple<Guid, string>, Tuple<object, bool>> _variables = new Dictionary<Tuple<Guid, string>, Tuple<object, bool>>();

		public List<OnlineVarRef> Watches { get; } = new List<OnlineVarRef>();

		public IOnlineVarRef CreateWatch(IVarRef varRef)
		{
			var watch = new OnlineVarRef(varRef);
			// A logged in PLC holds each of its variables, at first at its type's initial value.
			if (!_variables.TryGetValue(Key(varRef), out var variable) && varRef?.WatchExpression?.Type != null)
			{
				var type = varRef.WatchExpression.Type.Class;
				_variables[Key(varRef)] = variable = Tuple.Create(type == TypeClass.Bool || type == TypeClass.Bit ? (object)false : 0, false);
			}
			if (variable != null)
				Show(watch, variable);
			Watches.Add(watch);
			return watch;
		}

		/// <summary>The variable of an expression in an application takes a value, forced or not.</summary>
		public void SetValue(Guid applicationGuid, string expression, object value, bool forced = false)
		{
			var key = Tuple.Create(applicationGuid, expression.Trim().ToUpperInvariant());
			_variables[key] = Tuple.Create(value, forced);
			foreach (var watch in Watches.Where(w => Key(w.VarRef).Equals(key)).ToArray())
				Show(watch, _variables[key]);
		}

		/// <summary>
		/// The IDE's write (or force) command: each prepared value goes to its variable and is no longer prepared;
		/// Unforce and UnforceAndRestore end the forcing.
		/// </summary>
		public void WritePreparedValues(bool force)
		{
			foreach (var watch in Watches.Where(w => w.PreparedValue != null && !w.IsReleased).ToArray())
			{
				var prepared = watch.PreparedValue;
				watch.PreparedValue = null;
				var key = Key(watch.VarRef);
				_variables.TryGetValue(key, out var current);
				bool unforce = prepared == PreparedValues.Unforce || prepared == PreparedValues.UnforceAndRestore;
				SetValue(key.Item1, key.Item2, unforce ? current?.Item1 : prepared, !unforce && (force || (current?.Item2 ?? false)));
			}
		}

		private static Tuple<Guid, string> Key(IVarRef varRef)
			=> Tuple.Create(varRef?.ApplicationGuid ?? Guid.Empty, (varRef?.WatchExpression?.ToString() ?? string.Empty).Trim().ToUpperInvariant());

		private static void Show(OnlineVarRef watch, Tuple<object, bool> variable)
		{
			watch.Value = variable.Item1;
			watch.Forced = variable.Item2;
			watch.State = VarRefState.Ok;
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
