using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Backgammon.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Backgammon.Tests
{
    /// <summary>
    /// A run of the start program inside a test: a fresh data folder, the engine reset, the host's
    /// scenes registered and "Launch" loaded, and the host's typed commands to play.
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        public readonly string DataFolder;
        public readonly StringWriter Output = new StringWriter();
        public readonly Commands Commands;

        public HostSession(bool tutorialDone, int seed = 7)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "bg-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", DataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_OFFLINE", null);
            PlayFabManager.ResetLogin();
            ForgetObservers();
            // A new process has no match end to show, though an earlier test's match may have left one.
            Zalnorel.Backgammon.UI.LevelingScreenDirector.NeedToShow = false;
            Engine.Reset();
            UnityEngine.Random.InitState(seed);
            if (tutorialDone)
            {
                LocalUserSettings.HasRunFTUE = true;
                PlayerPrefs.Save();
            }
            Commands = new Commands(Output);
        }

        /// <summary>
        /// FacebookManager starts FB.Init once per process, in its static constructor, and a launch
        /// waits for the answer. A test that used it first and reset the engine before the next
        /// frame would drop that answer for good, so it is started and answered before any test.
        /// </summary>
        [ModuleInitializer]
        internal static void InitializeFacebookOnce()
        {
            RuntimeHelpers.RunClassConstructor(typeof(FacebookManager).TypeHandle);
            Engine.Step();
        }

        public void Start()
        {
            Program.Start();
        }

        /// <summary>Quits and starts the program again on the same data folder.</summary>
        public void Relaunch()
        {
            Engine.Reset();
            PlayFabManager.ResetLogin();
            Start();
        }

        /// <summary>
        /// A new process has no notification observers and no handlers on the ads SDK's or the
        /// login's static events. Those that an earlier run's managers added would each answer
        /// every later post or event, and they pile up from run to run.
        /// </summary>
        static void ForgetObservers()
        {
            typeof(NotificationManager).GetField("__sharedManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(PlayFabManager).GetField("onLogin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (var field in typeof(MoPubManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>Runs until the menu shows its locations, as it does once sign-in is over.</summary>
        public bool RunToMenu()
        {
            return RunUntil(() => Scene == "Menu" && UnityEngine.Object.FindObjectsOfType<Zalnorel.Backgammon.UI.LocationMenu>().Length > 0, 60);
        }

        /// <summary>
        /// A match saved in the data folder as the game saves it on quitting, at the first location:
        /// whose turn (1 white, 2 black), its dice in hand, each board position's colour and
        /// checkers, and the cube's value and who doubled last.
        /// </summary>
        public void SaveMatch(int turn, int[] dice, int[] colors, int[] amounts, int cube = 1, int lastPlayerBet = 0)
        {
            File.WriteAllText(Path.Combine(DataFolder, "Current.json"), "{\"currentPlayerTurn\":" + turn + ",\"dice\":[" + string.Join(",", dice) + "],\"usedDice\":[],"
                + "\"board\":{\"colorArray\":[" + string.Join(",", colors) + "],\"amountArray\":[" + string.Join(",", amounts) + "]},"
                + "\"locationId\":\"01.United States\",\"lastAI\":1,\"doubleDice\":" + cube + ",\"lastPlayerBet\":" + lastPlayerBet + "}");
        }

        /// <summary>Quits, changes the account saved on the server, and starts again to the menu.</summary>
        public bool RelaunchWith(Action<PlayFab.PlayFabAccount> change)
        {
            Engine.Reset();
            ChangeAccounts(change);
            Relaunch();
            return RunToMenu();
        }

        /// <summary>Changes the accounts saved on the server.</summary>
        public static void ChangeAccounts(Action<PlayFab.PlayFabAccount> change)
        {
            var state = PlayFab.PlayFabServer.LoadState();
            foreach (var account in state.Accounts.Values)
            {
                change(account);
            }
            PlayFab.PlayFabServer.SaveState(state);
        }

        /// <summary>Runs one frame with the game server out of reach, so the calls it answers then fail.</summary>
        public static void StepOffline()
        {
            PlayFab.PlayFabServer.Offline = true;
            try
            {
                Engine.Step();
            }
            finally
            {
                PlayFab.PlayFabServer.Offline = false;
            }
        }

        public static Button ActiveButton(string name)
        {
            return Commands.ActiveButtons().FirstOrDefault(b => b.gameObject.name == name && b.interactable);
        }

        public bool RunUntil(Func<bool> done, float seconds)
        {
            return Engine.RunUntil(done, seconds);
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
