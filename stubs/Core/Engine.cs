// Stand-in for the IDE framework: the engine, through which a part reaches the IDE's message service and frame,
// and the progress callback of a lengthy operation.
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
	public interface IProgressCallback
	{
		void NextTask(string stTask, int nSteps, string stDescription);

		void TaskProgress(string stStep);

		void Finish();
	}

	public interface IEngine
	{
		IMessageService MessageService { get; }

		MessageStorage MessageStorage { get; }

		IFrame Frame { get; }

		IProgressCallback StartLengthyOperation();
	}

	/// <summary>The engine: one message service, one message storage and one frame. A lengthy operation shows no progress.</summary>
	public sealed class Engine : IEngine
	{
		/// <summary>The engine of the running IDE.</summary>
		public static Engine Instance { get; } = new Engine();

		public MessageService MessageService { get; } = new MessageService();

		public MessageStorage MessageStorage { get; } = new MessageStorage();

		public Frame Frame { get; } = new Frame();

		IMessageService IEngine.MessageService => MessageService;

		IFrame IEngine.Frame => Frame;

		public IProgressCallback StartLengthyOperation()
		{
			return new ProgressCallback();
		}

		private sealed class ProgressCallback : IProgressCallback
		{
			public void NextTask(string stTask, int nSteps, string stDescription)
			{
			}

			public void TaskProgress(string stStep)
			{
			}

			public void Finish()
			{
			}
		}
	}
}
