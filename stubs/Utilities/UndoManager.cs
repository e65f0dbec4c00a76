// Stand-in for the IDE framework: the undo manager of an editor and the actions it undoes and redoes.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
	public interface IUndoableAction
	{
		void Undo();

		void Redo();
	}

	public interface IUndoManager
	{
		bool CanUndo { get; }

		bool CanRedo { get; }

		void Undo();

		void Redo();

		/// <summary>Records an action that the caller has run or runs itself.</summary>
		void AddAction(IUndoableAction action);

		void BeginCompoundAction(string stDescription);

		void EndCompoundAction();
	}

	/// <summary>
	/// An undo stack and a redo stack of steps; a step is one action, or all actions added between
	/// BeginCompoundAction and the matching EndCompoundAction. Undo undoes a step's actions last first, Redo redoes
	/// them in order; adding an action clears the redo stack.
	/// </summary>
	public sealed class UndoManager : IUndoManager
	{
		private readonly Stack<List<IUndoableAction>> _undo = new Stack<List<IUndoableAction>>();
		private readonly Stack<List<IUndoableAction>> _redo = new Stack<List<IUndoableAction>>();
		private List<IUndoableAction> _compound;
		private int _compoundDepth;

		public bool CanUndo => _undo.Count > 0;

		public bool CanRedo => _redo.Count > 0;

		public void AddAction(IUndoableAction action)
		{
			_redo.Clear();
			if (_compound != null)
				_compound.Add(action);
			else
				_undo.Push(new List<IUndoableAction> { action });
		}

		public void BeginCompoundAction(string stDescription)
		{
			if (_compoundDepth++ == 0)
				_compound = new List<IUndoableAction>();
		}

		public void EndCompoundAction()
		{
			if (_compoundDepth == 0 || --_compoundDepth > 0)
				return;
			if (_compound.Count > 0)
				_undo.Push(_compound);
			_compound = null;
		}

		public void Undo()
		{
			if (!CanUndo)
				return;
			var step = _undo.Pop();
			for (int i = step.Count - 1; i >= 0; i--)
				step[i].Undo();
			_redo.Push(step);
		}

		public void Redo()
		{
			if (!CanRedo)
				return;
			var step = _redo.Pop();
			foreach (var action in step)
				action.Redo();
			_undo.Push(step);
		}
	}
}
