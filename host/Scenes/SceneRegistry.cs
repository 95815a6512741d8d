using UnityEngine.SceneManagement;

namespace Backgammon.Host.Scenes
{
    /// <summary>The scenes the game loads by name, each with its builder.</summary>
    public static class SceneRegistry
    {
        public static void RegisterAll()
        {
            SceneManager.RegisterScene("Launch", LaunchScene.Build);
            SceneManager.RegisterScene("Loading", LoadingScene.Build);
            SceneManager.RegisterScene("Menu", MenuScene.Build);
            SceneManager.RegisterScene("Backgammon", BackgammonScene.Build);
        }
    }
}
