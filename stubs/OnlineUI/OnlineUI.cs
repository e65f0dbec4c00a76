// Stand-in for the IDE framework: the online state that a view shows (offline, or an application and instance),
// and the dialog that changes or forces a monitored value. The dialog is not shown: its stand-in answers with the
// value a caller put into NewValue.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.OnlineUI
{
	/// <summary>Offline when OnlineApplication is Guid.Empty; otherwise the application and the instance path shown.</summary>
	public class OnlineState
	{
		public Guid OnlineApplication { get; set; }

		public string InstancePath { get; set; }
	}

	public interface IOnlineUIServices
	{
		bool SelectOnlineState(int nProjectHandle, Guid objectGuid, out OnlineState onlineState);
	}

	public interface IHasOnlineMode
	{
		OnlineState OnlineState { get; set; }

		bool SelectOnlineState(IOnlineUIServices uiServices, out OnlineState onlineState);
	}

	public interface IHasOnlineMode2 : IHasOnlineMode
	{
		bool FlowControlEnabled { get; set; }
	}

	public interface IHasOnlineMode3 : IHasOnlineMode2
	{
		event EventHandler<EventArgs> OnlineStateChanged;

		bool NotifyOnly();
	}

	public interface IChangeForceValueService
	{
		/// <summary>Asks for the value to prepare; false when cancelled.</summary>
		bool Invoke(string stExpression, string stType, string stCurrentValue, ref object oPreparedValue, bool bForced);
	}

	public interface IChangeForceValueService2 : IChangeForceValueService
	{
		bool Invoke(string stExpression, ICompiledType type, string stCurrentValue, ref object oPreparedValue, bool bForced, Guid applicationGuid);
	}

	/// <summary>
	/// The change/force value dialog: it writes NewValue into the prepared value it is given and returns true, or,
	/// while NewValue is null, returns false as if cancelled.
	/// </summary>
	public sealed class ChangeForceValueService : IChangeForceValueService2
	{
		/// <summary>The value the user enters in the dialog.</summary>
		public static object NewValue { get; set; }

		public bool Invoke(string stExpression, string stType, string stCurrentValue, ref object oPreparedValue, bool bForced)
		{
			if (NewValue == null)
				return false;
			oPreparedValue = NewValue;
			return true;
		}

		public bool Invoke(string stExpression, ICompiledType type, string stCurrentValue, ref object oPreparedValue, bool bForced, Guid applicationGuid)
		{
			return Invoke(stExpression, type?.ToString(), stCurrentValue, ref oPreparedValue, bForced);
		}
	}
}
