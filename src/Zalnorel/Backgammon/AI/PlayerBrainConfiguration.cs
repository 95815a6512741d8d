/*
 * Asset base that stores an id and builds the brain it configures.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    public abstract class PlayerBrainConfiguration : ScriptableObject {

        public int id;

        public abstract PlayerBrain GetBrain();
    }
}
