using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Persistence;

namespace Backgammon.Tests
{
    /// <summary>
    /// The daily goals: progress made in a match, the in-match popup, the goals screen that gathers
    /// them onto the prize bar, and the prize box it opens.
    /// </summary>
    public class DailyGoalsTests
    {
        static bool GoalsLoaded(HostSession session)
        {
            return session.RunToMenu() && session.RunUntil(() => DailyGoalsManager.Instance.GetCurrentGoals().All(g => g != null && g.state == GoalState.Active), 60);
        }

        /// <summary>
        /// A new account's goals, the third (a random one) completed, as last filled some days ago.
        /// </summary>
        static DailyGoal[] GoalsFilledDaysAgo(HostSession session, int days)
        {
            Assert.True(GoalsLoaded(session));
            DailyGoal[] goals = DailyGoalsManager.Instance.GetCurrentGoals();
            Assert.False(goals[2].isFixed);
            goals[2].currentAmount = goals[2].targetAmount;
            goals[2].state = GoalState.Completed;
            HostSession.ChangeAccounts(account => account.InternalData["dailyGoalsFilled"] = System.DateTime.UtcNow.AddDays(-days).ToString("o", CultureInfo.InvariantCulture));
            return goals;
        }

        /// <summary>Opens the goals screen and runs until its checks are over and it takes presses.</summary>
        static bool OpenGoalsScreen(HostSession session)
        {
            Assert.True(session.Commands.Press("ButtonDailyGoals"));
            var panel = GameObject.Find("Panel DailyGoals").GetComponent<CanvasGroup>();
            return session.RunUntil(() => panel.interactable, 20);
        }

        static string Text(string name)
        {
            return GameObject.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
        }

        [Fact]
        public void AGoalCompletedInAMatchIsGatheredOnTheGoalsScreenAndItsPrizeBoxOpens()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(GoalsLoaded(session));
                // The first goal is the fixed "play a match"; the saved bar is moved near full.
                DailyGoal play = DailyGoalsManager.Instance.GetCurrentGoals()[0];
                Assert.Equal(GoalType.play, play.typeId);
                DailyGoalsManager.Instance.GetDailyGoalsData().GetData().prizeBarPercentage = 90;

                Assert.True(session.Commands.Press("LocationButton(Clone)"));
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon", 30));
                bool popup = false;
                Assert.True(MatchDriver.PlayUntil(session.Commands, () =>
                {
                    popup |= GameObject.Find("Panel GoalCompleted") != null;
                    return HostSession.Scene == "Menu";
                }, 3000));
                Assert.True(popup, "the goal-completed popup showed in the match");
                Assert.Equal(GoalState.Completed, play.state);

                // The goals screen gathers the goal onto the bar, which fills: the box can be opened.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDailyGoals") != null, 10));
                Assert.True(session.Commands.Press("ButtonDailyGoals"));
                var panel = GameObject.Find("Panel DailyGoals").GetComponent<CanvasGroup>();
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBox") != null && panel.interactable, 20));
                Assert.Equal(GoalState.Gathered, play.state);
                int coins = User.Instance.GetCoins();
                int items = User.Instance.Inventory.ConsumableItems.Values.Sum(i => i.Count ?? 0);

                Assert.True(session.Commands.Press("ButtonPrizeBox"));
                Assert.True(session.RunUntil(() => User.Instance.GetCoins() > coins
                    || User.Instance.Inventory.ConsumableItems.Values.Sum(i => i.Count ?? 0) > items, 20), "the prize arrived");
                Assert.False(DailyGoalsManager.Instance.GetDailyGoalsData().GetPrizeReadyToCollect());
            }
        }

        [Fact]
        public void ARollGoalCountsEachDieWhiteThrows()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(GoalsLoaded(session));
                DailyGoal[] goals = DailyGoalsManager.Instance.GetCurrentGoals();
                for (int i = 0; i < 3; i++)
                {
                    goals[i] = new DailyGoal { state = GoalState.Active, difficulty = "easy", type = "roll" + (i + 1), typeId = GoalType.roll1 + i, targetAmount = 99 };
                }

                Assert.True(session.Commands.Press("LocationButton(Clone)"));
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && Object.FindObjectOfType<Turn>() != null, 30));
                // What white throws, read once each roll has landed (the opening turn's too): the
                // first two dice, as doubles add two duplicates after them.
                var white = Object.FindObjectsOfType<Player>().Single(p => p.Color == Player.PlayerColor.WHITE);
                var turn = Object.FindObjectOfType<Turn>();
                int[] thrown = new int[8];
                int rolls = 0;
                List<Die> seen = null;
                Assert.True(MatchDriver.PlayUntil(session.Commands, () =>
                {
                    if (turn.CurrentPlayer() == white && white.RolledDice != null && white.RolledDice != seen && white.RolledDice.Count >= 2)
                    {
                        seen = white.RolledDice;
                        rolls++;
                        thrown[seen[0].Value]++;
                        thrown[seen[1].Value]++;
                    }
                    return rolls >= 4;
                }, 600));
                Assert.True(thrown[1] + thrown[2] + thrown[3] > 0, "white threw a 1, 2 or 3");
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(thrown[i + 1], goals[i].currentAmount);
                }
            }
        }

        [Fact]
        public void TheTimerLeavesTheGoalsItsDayCheckRefilled()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                DailyGoal[] goals = GoalsFilledDaysAgo(session, 2);
                DailyGoal refilled = null;
                DailyGoalsManager.Instance.OnGoalsUpdated.AddListener(updated => refilled = goals[2]);

                // The screen gathers the completed goal, and its day check puts a new one in the slot.
                Assert.True(OpenGoalsScreen(session));
                Assert.NotNull(refilled);
                Assert.Same(refilled, goals[2]);
            }
        }

        [Fact]
        public void AfterAMonthAwayTheTimerSaysTheFixedGoalsComeFirst()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                // Back after 30 days with the prize box unopened: no slot can be refilled yet.
                session.Start();
                GoalsFilledDaysAgo(session, 30);
                DailyGoalsManager.Instance.GetDailyGoalsData().GetData().prizeReadyToCollect = true;

                Assert.True(OpenGoalsScreen(session));
                Assert.Equal(string.Empty, Text("Timer"));
                Assert.Equal(LocalizationManager.GetLocalizedString("STRING_DAILYGOAL_FIXED_LOCKED"), Text("TimerState"));
            }
        }

        [Fact]
        public void GoalsTheServerCouldNotFillAtSignInAreFilledOnTheGoalsScreen()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                // The goals load once signed in and send their day check: its answer fails.
                session.Start();
                Assert.True(session.RunUntil(() => DailyGoalsManager.Instance != null && DailyGoalsManager.Instance.GetDailyGoalsData()?.GetData() != null, 60));
                HostSession.StepOffline();
                Assert.True(session.RunToMenu());
                DailyGoal[] goals = DailyGoalsManager.Instance.GetCurrentGoals();
                Assert.All(goals, Assert.Null);

                Assert.True(OpenGoalsScreen(session));
                Assert.All(goals, goal => Assert.Equal(GoalState.Active, goal.state));
            }
        }

        [Fact]
        public void TheGoalsScreenEndsItsWaitsWhenTheServerCannotBeReached()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(GoalsLoaded(session));
                DailyGoalsManager.Instance.GetDailyGoalsData().GetData().prizeReadyToCollect = true;
                GameObject loading;
                PlayFabServer.Offline = true;
                try
                {
                    // The day check fails: the screen still takes presses.
                    Assert.True(OpenGoalsScreen(session), "the goals screen took presses");

                    // The prize box's drop table fails: the loading note goes, the prize stays.
                    loading = GameObject.Find("Panel DailyGoals").transform.Find("Loading").gameObject;
                    Assert.True(session.Commands.Press("ButtonPrizeBox"));
                    Assert.True(loading.activeSelf);
                    session.RunUntil(() => false, 1);
                }
                finally
                {
                    PlayFabServer.Offline = false;
                }
                Assert.False(loading.activeSelf, "the loading note went");
                Assert.True(DailyGoalsManager.Instance.GetDailyGoalsData().GetPrizeReadyToCollect());
            }
        }
    }
}
