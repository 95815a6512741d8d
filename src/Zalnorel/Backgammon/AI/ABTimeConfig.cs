/*
 * A serializable container of two float fields, editable in the inspector.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    [System.Serializable]
    public class ABTimeConfig {
        public float rollAndCheckerMove;
        public float allElse;
    }
}
