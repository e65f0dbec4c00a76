// Stand-in for the IDE framework: the compiler's messages and the message service that reports to the user. The
// service records what it is given in a list.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Messages
{
	public interface IMessage
	{
	}

	public interface IMessage4 : IMessage
	{
		string Prefix { get; }

		int Number { get; }
	}

	public interface IMessageService
	{
		void Error(string stMessage);

		void Error(string stMessage, string stMessageKey);

		void Information(string stMessage, string stMessageKey);
	}

	/// <summary>The message service: each reported message is added to Messages, and nothing is shown.</summary>
	public sealed class MessageService : IMessageService
	{
		public sealed class Entry
		{
			public Entry(bool isError, string text, string key)
			{
				IsError = isError;
				Text = text;
				Key = key;
			}

			public bool IsError { get; }

			public string Text { get; }

			public string Key { get; }
		}

		public List<Entry> Messages { get; } = new List<Entry>();

		public void Error(string stMessage)
		{
			Messages.Add(new Entry(true, stMessage, null));
		}

		public void Error(string stMessage, string stMessageKey)
		{
			Messages.Add(new Entry(true, stMessage, stMessageKey));
		}

		public void Information(string stMessage, string stMessageKey)
		{
			Messages.Add(new Entry(false, stMessage, stMessageKey));
		}
	}
}
