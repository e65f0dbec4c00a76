// Stand-in for the IDE framework: the commands that the IDE puts into its menus and runs in batch mode, and the
// errors of a batch call.
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Commands
{
	public interface IStandardCommand
	{
		Guid Category { get; }

		string Name { get; }

		string Description { get; }

		string ToolTipText { get; }

		Icon SmallIcon { get; }

		Icon LargeIcon { get; }

		bool Enabled { get; }

		string[] BatchCommand { get; }

		void AddedToUI();

		void RemovedFromUI();

		string[] CreateBatchArguments();

		void ExecuteBatch(string[] arguments);

		bool IsVisible(bool bContextMenu);
	}

	public interface IStandardCommand2 : IStandardCommand
	{
		string[] CreateBatchArguments(bool bInvokedByContextMenu);
	}

	/// <summary>A batch command got more arguments than it takes.</summary>
	public class BatchTooManyArgumentsException : Exception
	{
		public BatchTooManyArgumentsException(string[] batchCommand, int nActual, int nExpected)
			: base($"'{string.Join(" ", batchCommand ?? new string[0])}' takes {nExpected} argument(s), not {nActual}.")
		{
		}
	}

	/// <summary>A batch command got an argument of the wrong form.</summary>
	public class BatchWrongArgumentTypeException : Exception
	{
		public BatchWrongArgumentTypeException(string[] batchCommand, int nArgument, string stExpected)
			: base($"Argument {nArgument} of '{string.Join(" ", batchCommand ?? new string[0])}' must have the form {stExpected}.")
		{
		}
	}
}
