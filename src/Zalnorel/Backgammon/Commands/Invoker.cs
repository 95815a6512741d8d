/*
 * Keeps executed commands on a stack so they are undone last-in first-out. Undo returns true on an
 * empty stack; otherwise it returns the popped command's own Undo result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.Commands
{

	public class Invoker
	{
		private Stack<ICommand> executed;

		public Invoker()
		{
			executed = new Stack<ICommand>();
		}

		public void Invoke(ICommand toExecute)
		{
			executed.Push(toExecute);
			toExecute.Execute();
		}

		public bool Undo()
		{
			if (executed.Count == 0)
			{
				return true;
			}
			ICommand command = executed.Pop();
			return command.Undo();
		}

		public bool HasCommand()
		{
			return executed.Count > 0;
		}

		public void ClearCommands()
		{
			executed.Clear();
		}
	}
}
