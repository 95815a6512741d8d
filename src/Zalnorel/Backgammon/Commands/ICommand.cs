namespace Zalnorel.Backgammon.Commands
{
	/// <summary>
	/// An action that Invoker runs and can take back. Undo returns true when the next command can
	/// be undone at once, false when it must wait for the board to unlock.
	/// </summary>
	public interface ICommand
	{
		void Execute();

		bool Undo();
	}
}
