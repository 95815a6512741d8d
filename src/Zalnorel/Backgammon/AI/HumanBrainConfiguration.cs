/*
 * Asset whose GetBrain creates a new HumanBrain, giving a player local input control.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    [CreateAssetMenu(menuName = "AI/Human Brain", fileName = "New HumanBrain")]
    public class HumanBrainConfiguration : PlayerBrainConfiguration {

        public override PlayerBrain GetBrain() {
            return new HumanBrain();
        }

    }
}
