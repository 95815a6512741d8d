/*
 * Both tests start the host on a fresh data folder with the tutorial marked done. They wait for
 * the menu to show an interactable options button, then press buttons by name through the typed
 * commands. The first test checks that a music level lowered by presses survives a relaunch, both
 * in LocalUserSettings and in the button's listing. The second checks that the contact page stops
 * game time and that the back command removes it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The options screen opened from the menu: its music and sound levels, and contact us.</summary>
    public class OptionsTests
    {
        [Fact]
        public void MusicLevelChosenOnTheOptionsScreenIsKeptAfterARelaunch()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                // ActiveButton only returns an interactable button, so this waits up to 60 seconds
                // until the options button can actually be pressed.
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonOptions") != null, 60));
                Assert.True(session.Commands.Press("ButtonOptions"));
                // The ?. yields null while no OptionsScreen exists yet, which keeps the wait going
                // instead of throwing.
                Assert.True(session.RunUntil(() => Object.FindObjectOfType<OptionsScreen>()?.musicIcon.sprite != null, 5), "the options screen's music icon");
                // A fresh data folder starts at level 3.
                Assert.Equal("Music3", Object.FindObjectOfType<OptionsScreen>().musicIcon.sprite.name);

                // Each press lowers the level a step: 3, 2, 1.
                Assert.True(session.Commands.Press("ButtonMusic"));
                Assert.True(session.Commands.Press("ButtonMusic"));
                Assert.Equal("Music1", Object.FindObjectOfType<OptionsScreen>().musicIcon.sprite.name);

                // Relaunch resets the engine and the login but keeps DataFolder, so level 1 can
                // only come back from the saved settings.
                session.Relaunch();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonOptions") != null, 60));
                Assert.Equal(1, LocalUserSettings.MusicVolumeLevel);
                Assert.True(session.Commands.Press("ButtonOptions"));
                session.RunUntil(() => false, 0.5f);
                session.Commands.Show();
                // Splitting on the press and taking the last part keeps only what was written
                // after the relaunch's press, so the earlier screen's listing cannot satisfy the
                // check.
                Assert.Contains("ButtonMusic [Music1", session.Output.ToString().Split("pressed ButtonOptions").Last());
            }
        }

        [Fact]
        public void ContactUsShowsItsPageUntilTheBackButtonClosesIt()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonOptions") != null, 60));
                Assert.True(session.Commands.Press("ButtonOptions"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonContactUs") != null, 5));
                Assert.True(session.Commands.Press("ButtonContactUs"));

                // The page loads, and game time stops while it shows.
                Assert.True(session.RunUntil(() => Time.timeScale == 0f, 5), "the page showed");
                // Exactly one web view must exist while the page shows.
                Assert.Single(Object.FindObjectsOfType<WebViewImpl>());

                // No frame runs before the next assertions, so closing the page and restoring time
                // must happen within the back command itself.
                session.Commands.Execute("back");
                Assert.Empty(Object.FindObjectsOfType<WebViewImpl>());
                Assert.Equal(1f, Time.timeScale);
            }
        }
    }
}
