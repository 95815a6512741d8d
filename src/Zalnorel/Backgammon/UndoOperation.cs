/*
 * Rewinds the current turn's commands through the invoker. Start undoes commands until none remain
 * or an Undo returns false. After that, each board unlock undoes one more command and raises
 * OnDone with whether any remain. The owner must call Discard to unhook the lock listener.
 */
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class UndoOperation
    {
        Commands.Invoker invoker;
        Board board;

        public delegate void UndoOperationDone(bool hasCommand);
        public event UndoOperationDone OnDone;

        public UndoOperation(Commands.Invoker invoker, Board board)
        {
            this.invoker = invoker;
            this.board = board;
            board.OnLocked.AddListener(OnBoardLocked);
        }

        ~UndoOperation()
        {
            board.OnLocked.RemoveListener(OnBoardLocked);
        }

        public void Start()
        {
            while (invoker.HasCommand())
            {
                // A false return stops the loop with commands left; each later unlock undoes one
                // more.
                if (!invoker.Undo())
                {
                    break;
                }
            }
        }

        public void Discard()
        {
            board.OnLocked.RemoveListener(OnBoardLocked);
        }

        void OnBoardLocked(bool locked)
        {
            if (!locked)
            {
                if (invoker.HasCommand())
                {
                    invoker.Undo();
                }

                if (OnDone != null)
                {
                    // Raised on every unlock while subscribed, with true when commands remain.
                    OnDone(invoker.HasCommand());
                }
            }
        }
    }
}
