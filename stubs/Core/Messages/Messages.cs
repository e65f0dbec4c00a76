// Stand-in for the IDE framework: the compiler's messages, the storage that holds them for each object, and the
// message service that reports to the user. The service records what it is given in a list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.Messages
{
	/// <summary>A message of the compiler about a position of an object.</summary>
	public interface IMessage
	{
		string Text { get; }

		long Position { get; }

		bool IsError { get; }
	}

	public interface IMessage4 : IMessage
	{
		string Prefix { get; }

		int Number { get; }
	}

	public sealed class CompilerMessage : IMessage4
	{
		public CompilerMessage(string text, long position, bool isError, string prefix, int number)
		{
			Text = text;
			Position = position;
			IsError = isError;
			Prefix = prefix;
			Number = number;
		}

		public string Text { get; }

		public long Position { get; }

		public bool IsError { get; }

		public string Prefix { get; }

		public int Number { get; }
	}

	/// <summary>The messages the compiler left for each object, as they were added.</summary>
	public sealed class MessageStorage
	{
		private readonly List<Tuple<int, Guid, IMessage>> _messages = new List<Tuple<int, Guid, IMessage>>();

		public void Add(int nProjectHandle, Guid objectGuid, IMessage message)
		{
			_messages.Add(Tuple.Create(nProjectHandle, objectGuid, message));
		}

		public void Clear()
		{
			_messages.Clear();
		}

		public IMessage[] GetMessages(int nProjectHandle, Guid objectGuid)
		{
			return _messages.Where(m => m.Item1 == nProjectHandle && m.Item2 == objectGuid).Select(m => m.Item3).ToArray();
		}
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
