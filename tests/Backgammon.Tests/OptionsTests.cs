using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The options screen opened from the menu: its music and sound levels.</summary>
    public class OptionsTests
    {
        [Fact]
        public void MusicLevelChosenOnTheOptionsScreenIsKeptAfterARelaunch()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonOptions") != null, 60));
                Assert.True(session.Commands.Press("ButtonOptions"));
                Assert.True(session.RunUntil(() => Object.FindObjectOfType<OptionsScreen>()?.musicIcon.sprite != null, 5), "the options screen's music icon");
                Assert.Equal("Music3", Object.FindObjectOfType<OptionsScreen>().musicIcon.sprite.name);

                // Each press lowers the level a step: 3, 2, 1.
                Assert.True(session.Commands.Press("ButtonMusic"));
                Assert.True(session.Commands.Press("ButtonMusic"));
                Assert.Equal("Music1", Object.FindObjectOfType<OptionsScreen>().musicIcon.sprite.name);

                session.Relaunch();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonOptions") != null, 60));
                Assert.Equal(1, LocalUserSettings.MusicVolumeLevel);
                Assert.True(session.Commands.Press("ButtonOptions"));
                session.RunUntil(() => false, 0.5f);
                session.Commands.Show();
                Assert.Contains("ButtonMusic [Music1", session.Output.ToString().Split("pressed ButtonOptions").Last());
            }
        }
    }
}
