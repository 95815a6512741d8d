using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>The review prompt, queued by the end-of-match flow at the levels of ReviewSettings.</summary>
    public class ReviewPromptTests
    {
        [Fact]
        public void ReachingAReviewLevelPromptsAndTheUnhappyAnswerGivesTheCoins()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => false, 1);

                // The saved account one experience point short of level 4, the first review level.
                Assert.True(session.RelaunchWith(account =>
                {
                    account.Statistics["Level"] = 3;
                    account.Statistics["XP"] = PlayFabManager.TitleData.levelConfig.requiredXP[3] - 1;
                }));
                Assert.Equal(3, User.Instance.GetPlayerLevel());

                Assert.True(MatchDriver.PlayMatchFromMenu(session), "the match ended and the menu came back");
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonGameOverContinue") != null, 10));
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("ButtonGameOverContinue"));
                // The level's prize box comes first in the flow, then the prompt.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBoxCollect") != null, 30), "the prize box");
                Assert.True(session.Commands.Press("ButtonPrizeBoxCollect"));
                Assert.True(session.RunUntil(() => Object.FindObjectOfType<ReviewMeCanvas>() != null, 10), "the review prompt");
                Assert.Equal(4, User.Instance.GetPlayerLevel());
                session.RunUntil(() => false, 0.5f);

                int coins = User.Instance.GetCoins();
                Assert.True(session.Commands.Press(LocalizationManager.GetLocalizedString("STRING_REVIEW_NO")));
                session.RunUntil(() => false, 0.5f);
                session.Commands.Show();
                Assert.Contains(LocalizationManager.GetLocalizedString("STRING_REVIEW_CONSOLATION"), session.Output.ToString());
                Assert.True(session.Commands.Press(LocalizationManager.GetLocalizedString("STRING_REVIEW_COLLECT")));
                Assert.True(session.RunUntil(() => User.Instance.GetCoins() == coins + 40, 10), "the 40 coins of the review prize");
                // The prompt hands the flow on, which ends and closes the game-over screen.
                Assert.True(session.RunUntil(() => Object.FindObjectOfType<ReviewMeCanvas>() == null && HostSession.ActiveButton("ButtonGameOverContinue") == null, 10));
            }
        }
    }
}
