/*
 * Tutorial settings asset that exposes the tutorial Location read-only, along with the per-player
 * AI setups. GetConfiguration loads it from Resources.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using Zalnorel.Backgammon.AI;

    [CreateAssetMenu(menuName = "Tutorial/Configuration", fileName = "New TutorialConfiguration")]
    public class TutorialConfiguration : ScriptableObject
    {
        [SerializeField]
        private Location TutorialLocation;

        public Location tutorialLocation
        {
            get => TutorialLocation;
        }
        
        public PlayerAIManager.AISetup[] playerAIs;
        public static TutorialConfiguration GetConfiguration()
        {
            // Resources.Load returns null when no asset of this type exists at the path.
            return Resources.Load<TutorialConfiguration>("Data/TutorialConfiguration");
        }
    }
}
