/*
 * Marks a die as used by moving it from the rolled list to the used list. Both lists are shared
 * with the caller and changed in place. OnDieUsed is raised with true on Execute and false on
 * Undo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.Commands
{
    public class UseDieCommand : ICommand
    {
    	public delegate void DieUse(Die die, bool use);
        public static event DieUse OnDieUsed;

        private List<Die> RolledDice;
        private List<Die> UsedDice;
        private Die usedDie;

        public UseDieCommand(List<Die> rolledDice, List<Die> usedDice, Die usedDie)
        {
            this.RolledDice = rolledDice;
            this.UsedDice = usedDice;
            this.usedDie = usedDie;
        }


        public void Execute()
        {
            UsedDice.Add(usedDie);
            RolledDice.Remove(usedDie);

            if(OnDieUsed != null)
            	OnDieUsed(usedDie, true);
        }

        public bool Undo()
        {
            UsedDice.Remove(usedDie);
            // The die is appended at the end, so the rolled order can differ after an undo; Undo
            // returns true.
            RolledDice.Add(usedDie);

            if(OnDieUsed != null)
            	OnDieUsed(usedDie, false);

            return true;
        }
    }
}
