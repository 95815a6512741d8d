/*
 * Writes the current match as JsonUtility JSON to Current.json under
 * Application.persistentDataPath, and offers static helpers to check for, read and delete that
 * file. A save packs the serialized Board, Turn, AI Player and DoublingCube references into a
 * GameData; it happens when the app pauses or quits, or whenever SaveGame is called. The static
 * helpers rebuild the path themselves, so they work even if no GameLoader has run Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zalnorel.Backgammon.Persistence
{
    public class GameLoader : MonoBehaviour
    {
        [SerializeField]
        Board board;
        [SerializeField]
        Turn turnController;
        [SerializeField]
        Player AiPlayer;
        [SerializeField]
        private DoublingCube doublingCube;

        /// <summary>
        /// Shared by the instance and the static methods; each static helper reassigns it before
        /// use.
        /// </summary>
        static string path;

        void Awake()
        {
            path = Path.Combine(Application.persistentDataPath, "Current.json");
        }

        /// <summary>
        /// Only the transition into pause saves; resuming (pause false) does nothing.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                SaveGame();
            }
        }

        void OnApplicationQuit()
        {
            SaveGame();
        }

        /// <summary>
        /// Skipped entirely while LocalUserSettings.isRunningFTUE is true. A NullReferenceException
        /// from any missing reference is logged and the save abandoned; other exceptions, such as
        /// file write errors, are not caught here.
        /// </summary>
        public void SaveGame()
        {

            if (LocalUserSettings.isRunningFTUE)
            {
                return;
            }
            try
            {
                List<Die> rolledDice = turnController.CurrentPlayer().RolledDice;
                List<Die> usedDice = turnController.CurrentPlayer().UsedDice;
                string locationId = LocationGoalManager.Instance.GetSelectedLocation().levelID;
                int ai = AiPlayer.GetBrainId();
                GameData rawData = new GameData(board, turnController, rolledDice, usedDice, locationId, ai);
                rawData.doubleDice = doublingCube.doublingCubeValue;
                rawData.lastPlayerBet = doublingCube.lastPlayerBet;
                string stringData = JsonUtility.ToJson(rawData);
                File.WriteAllText(path, stringData);
            }
            catch(System.NullReferenceException e)
            {
                Debug.LogError(e.Message + "   " + e.StackTrace);
            }
        }

        /// <summary>
        /// Coroutine save: with fewer than two rolled dice it first calls Undo on the current
        /// player, then waits one second and writes a GameData without used dice, AI id or doubling
        /// cube state.
        /// </summary>
        IEnumerator SavingProcess()
        {
            List<Die> rolledDice = turnController.CurrentPlayer().RolledDice;

            if (rolledDice.Count < 2)
            {
                // Cannot save when only one die are being displayed (first turn to play), so we are canceling turn here
                turnController.CurrentPlayer().Undo();
            }

            yield return new WaitForSeconds(1f);

            string locationId = LocationGoalManager.Instance.GetSelectedLocation().levelID;
            GameData rawData = new GameData(board, turnController, rolledDice, locationId);
            string stringData = JsonUtility.ToJson(rawData);
            File.WriteAllText(path, stringData);
        }
        
        public static bool HasGameDataSaved()
        {
            path = Path.Combine(UnityEngine.Application.persistentDataPath, "Current.json");
            return File.Exists(path);
        }

        /// <summary>
        /// File.ReadAllText throws when the file is absent; HasGameDataSaved reports whether it
        /// exists.
        /// </summary>
        public static GameData LoadGameData()
        {
            path = Path.Combine(UnityEngine.Application.persistentDataPath, "Current.json");
            string data = File.ReadAllText(path);
            GameData rawData;
            rawData = JsonUtility.FromJson<GameData>(data);
            return rawData;
        }

        /// <summary>
        /// File.Delete does not throw when the file is already gone.
        /// </summary>
        public static void DestroyData()
        {
            path = Path.Combine(Application.persistentDataPath, "Current.json");
            File.Delete(path);
        }
    }
}
