// Stand-in for the IDE framework: the online state that a view shows (offline, or an application and instance),
// and the dialog that changes or forces a monitored value: a plain dialog with a text box, unless a caller put the
// value into NewValue.
using System;
using System.Globalization;
using System.Windows.Forms;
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
	/// The change/force value dialog: it writes NewValue into the prepared value it is given and returns true; while
	/// NewValue is null, it asks the user for the value (TRUE, FALSE, a number or a text) and returns false when cancelled.
	/// </summary>
	public sealed class ChangeForceValueService : IChangeForceValueService2
	{
		/// <summary>The value the user enters in the dialog.</summary>
		public static object NewValue { get; set; }

		public bool Invoke(string stExpression, string stType, string stCurrentValue, ref object oPreparedValue, bool bForced)
		{
			var value = NewValue ?? Ask(stExpression, stType, stCurrentValue, bForced);
			if (value == null)
				return false;
			oPreparedValue = value;
			return true;
		}

		public bool Invoke(string stExpression, ICompiledType type, string stCurrentValue, ref object oPreparedValue, bool bForced, Guid applicationGuid)
		{
			return Invoke(stExpression, type?.ToString(), stCurrentValue, ref oPreparedValue, bForced);
		}

		private static object Ask(string expression, string type, string currentValue, bool forced)
		{
			using (var dialog = new Form { Text = (forced ? "Force " : "Prepare ") + expression + " : " + type, Width = 360, Height = 130, FormBorderStyle = FormBorderStyle.FixedDialog })
			{
				var box = new TextBox { Text = currentValue, Left = 10, Top = 10, Width = 320 };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 170, Top = 45 };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 255, Top = 45 };
				dialog.Controls.AddRange(new Control[] { box, ok, cancel });
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				if (dialog.ShowDialog(Form.ActiveForm) != DialogResult.OK || box.Text.Trim().Length == 0)
					return null;
				var text = box.Text.Trim();
				if (bool.TryParse(text, out var flag))
					return flag;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
					return number;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real) ? real : (object)text;
			}
		}
	}
}
