/*
 * Static registry mapping each player color to its chosen brain configuration, held in static
 * fields for the process lifetime. Setting a color again overwrites the earlier entry, and reading
 * an unset color returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    public class PlayerAIManager {

        /// <summary>
        /// The dictionary is created lazily on first access, so every caller shares it without any
        /// setup call.
        /// </summary>
        private static Dictionary<Player.PlayerColor, PlayerBrainConfiguration> Selected {
            get {
                if (selectedAIs == null) {
                    selectedAIs = new Dictionary<Player.PlayerColor, PlayerBrainConfiguration>(); 
                }
                return selectedAIs;
            }
        }
		private static Dictionary<Player.PlayerColor, PlayerBrainConfiguration> selectedAIs;

        public static void SetPlayerAI(Player.PlayerColor player, PlayerBrainConfiguration aiConfiguration) {
            if (Selected.ContainsKey(player)) {
                Selected[player] = aiConfiguration;
            } else {
                Selected.Add(player, aiConfiguration);
            }
        }

        /// <summary>
        /// Convenience overload for inspector-serialized color and brain pairs.
        /// </summary>
        public static void SetPlayerAI(AISetup setup) => SetPlayerAI(setup.player, setup.ai);

        public static PlayerBrainConfiguration GetPlayerAI(Player.PlayerColor player) {
            return Selected.ContainsKey(player) ? Selected[player] : null;
        }

        [System.Serializable]
        public struct AISetup {
            public Player.PlayerColor player;
            public PlayerBrainConfiguration ai;
        }

    }
}
