/*
 * Chooses the AI brain for one player color from recent game history. Awake loads the stored last
 * games and picks only when that color has no AI assigned yet. The pick starts at the brain used
 * in the latest game and moves one index up after enough consecutive wins against it, or one down
 * after enough consecutive losses. The result is clamped to the array bounds.
 */
using System;
using Zalnorel.Backgammon.AI;
using Zalnorel.Backgammon.Persistence;
using UnityEngine;

namespace Zalnorel.Backgammon {
    public class EnemyAIPicker : MonoBehaviour {
        [Header("Configuration")]
        [SerializeField] private Player.PlayerColor player = Player.PlayerColor.BLACK;
        [Tooltip("Easier AIs should be first on this list.")]
        [SerializeField] private PlayerBrainConfiguration[] brains;
        private PlayerBrainConfiguration tutorialBrain;

        private GameInfo[] lastGames;
        [Range(1, 5)]
        [SerializeField] private int numberOfGamesWonToChangeDiff;
        [Range(1, 5)]
        [SerializeField] private int numberOfGamesLostToChangeDiff;


        void Awake() {
            lastGames = LastGamesInfo.Instance.GetLastGameInfo();
            // An AI already assigned to this color, for example by ResumeSavedGameAI, is left in
            // place.
            if (PlayerAIManager.GetPlayerAI(player) == null) {
                PickPlayerAI();
            }
        }

        public void ResumeSavedGameAI(int id) {
            // Falls back to the first brain when no id matches. With duplicate ids, the last match
            // wins because the loop never breaks.
            var brain = brains[0];
            foreach (var b in brains) {
                if (b.id == id) {
                    brain = b;
                }
            }
            PlayerAIManager.SetPlayerAI(player, brain);
        }

        private void PickPlayerAI() {
            // With no history, the first brain is used.
            if (lastGames == null || lastGames.Length == 0) {
                PlayerAIManager.SetPlayerAI(player, brains[0]);
                return;
            }
            var lastPlayIndex = GetIndexOfAI(lastGames[lastGames.Length - 1].ai);
            if (ShouldRaiseDifficulty()) {
                // Clamped at the top. With 3 brains and a last index of 2, raising stays at 2.
                PlayerAIManager.SetPlayerAI(player, brains[Mathf.Min(lastPlayIndex + 1, brains.Length - 1)]);
            }
            else if (ShouldLowerDifficulty()) {
                // Clamped at the bottom, so lowering from index 0 stays at 0.
                PlayerAIManager.SetPlayerAI(player, brains[Mathf.Max(lastPlayIndex - 1, 0)]);
            }
            else {
                PlayerAIManager.SetPlayerAI(player, brains[lastPlayIndex]);
            }
        }

        private bool ShouldRaiseDifficulty() {
            // Fewer stored games than the threshold can never raise difficulty.
            if (lastGames.Length < numberOfGamesWonToChangeDiff) {
                return false;
            }

            var lastAi = lastGames[lastGames.Length - 1];
            var victories = 0;
            // Walks back over exactly the last N games, stopping with false as soon as one used a
            // different AI. Reaching N victories therefore means all N were wins. For example,
            // with N=3, three wins in a row against the same AI return true, but any earlier game
            // against another AI in that window returns false.
            for (var i = lastGames.Length - 1; i >= lastGames.Length - numberOfGamesWonToChangeDiff; i--) {
                if (lastGames[i].ai != lastAi.ai) {
                    return false;
                }
                if (lastGames[i].victory) {
                    victories++;
                }
            }
            if (victories >= numberOfGamesWonToChangeDiff) {
                return true;
            }

            return false;
        }

        private bool ShouldLowerDifficulty() {
            // Mirrors ShouldRaiseDifficulty with losses. Too few games can never lower difficulty.
            if (lastGames.Length < numberOfGamesLostToChangeDiff) {
                return false;
            }

            var lastAi = lastGames[lastGames.Length - 1];
            var defeat = 0;
            // Requires the last M games to all be losses against the latest AI. Any different AI
            // in the window returns false.
            for (var i = lastGames.Length - 1; i >= lastGames.Length - numberOfGamesLostToChangeDiff; i--) {
                if (lastGames[i].ai != lastAi.ai) {
                    return false;
                }
                if (!lastGames[i].victory) {
                    defeat++;
                }
            }
            if (defeat >= numberOfGamesLostToChangeDiff) {
                return true;
            }

            return false;
        }

        private int GetIndexOfAI(int aiId) {
            // Returns the first index whose id matches, unlike ResumeSavedGameAI, which keeps the
            // last match.
            for (int i = 0, j = brains.Length; i < j; i++) {
                if (brains[i].id == aiId) {
                    return i;
                }
            }
            // An id not found in the array maps to index 0.
            return 0;
        }
    }
}
