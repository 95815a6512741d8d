/*
 * Checks that an account at level 3 without its new-player offer bundle gets the cross-promotion
 * button in the offer's place, and that the button shows the first promotion's image and opens
 * that promotion's store ID.
 */
using PlayFab;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The menu's side panel once the new-player offer is spent: the cross promotion.</summary>
    public class CrossPromotionTests
    {
        [Fact]
        public void FromItsLevelWithoutTheOfferTheCrossPromotionOpensItsStorePage()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                // A fresh account shows no cross promotion, so its later appearance comes from the
                // relaunch changes.
                Assert.Null(HostSession.ActiveButton("ButtonCrossPromotion"));

                // The account at the banner's level, its new-player offer spent.
                Assert.True(session.RelaunchWith(account =>
                {
                    account.Statistics["Level"] = 3;
                    account.Inventory.RemoveAll(i => i.ItemId == "Backgammon.Cupom.bundle_Npo");
                }));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonCrossPromotion") != null, 5), "the cross promotion in the offer's place");
                Assert.Null(HostSession.ActiveButton("ButtonOffer"));

                var promotion = PlayFabManager.TitleData.crossPromotionInfo.info[0];
                session.Commands.Show();
                Assert.Contains("ButtonCrossPromotion [" + promotion.ImageName + "]", session.Output.ToString());
                // Cleared first so the assertion sees only what this press opens.
                Application.OpenedURLs.Clear();
                Assert.True(session.Commands.Press("ButtonCrossPromotion"));
                Assert.Equal(new[] { promotion.googlePLayID }, Application.OpenedURLs);
            }
        }
    }
}
