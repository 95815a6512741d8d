/*
 * Plain holder for one end-of-game result: location id, XP and a count for each action.
 * DefaultHelper returns a preset with small move, hit, recover and block counts and leaves XP, win
 * and defeat at 0.
 */
using UnityEngine;
namespace Zalnorel.Backgammon.UI
{
    public class EndGameDebugHelper
    {
        public int XP;
        public string locationId;
        
        public int moved;
        public int hit;
        public int recovered;
        public int blocked;
        public int win;
        public int defeat;

        public EndGameDebugHelper(string location)
        {
            this.locationId = location;
        }

        public static EndGameDebugHelper DefaultHelper()
        {
            var toReturn = new EndGameDebugHelper("01.United States");
            toReturn.moved = 2;
            toReturn.hit = 1;
            toReturn.recovered = 1;
            toReturn.blocked = 1;
            return toReturn;
        }
    }
}
