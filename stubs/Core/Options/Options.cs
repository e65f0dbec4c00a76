// Stand-in for the IDE framework: the option storage, which keeps option values under their keys and tells when
// one changes.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Options
{
	public interface IOptionKey
	{
		string Name { get; }
	}

	public class OptionEventArgs : EventArgs
	{
		public OptionEventArgs(IOptionKey optionKey) { OptionKey = optionKey; }

		public IOptionKey OptionKey { get; }
	}

	public interface IOptionStorage
	{
		event EventHandler<OptionEventArgs> OptionChanged;
	}

	/// <summary>The option storage: the values a caller set, by key name and value name.</summary>
	public sealed class OptionStorage : IOptionStorage
	{
		private sealed class OptionKey : IOptionKey
		{
			public string Name { get; set; }
		}

		private readonly Dictionary<Tuple<string, string>, object> _values = new Dictionary<Tuple<string, string>, object>();

		public event EventHandler<OptionEventArgs> OptionChanged;

		/// <summary>Sets a value and raises OptionChanged for its key.</summary>
		public void SetValue(string keyName, string valueName, object value)
		{
			_values[Tuple.Create(keyName, valueName)] = value;
			OptionChanged?.Invoke(this, new OptionEventArgs(new OptionKey { Name = keyName }));
		}

		public object GetValue(string keyName, string valueName)
		{
			return _values.TryGetValue(Tuple.Create(keyName, valueName), out var value) ? value : null;
		}
	}
}
