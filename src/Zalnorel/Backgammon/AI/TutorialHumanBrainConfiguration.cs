/*
 * Asset holding the tutorial player's initiative roll, limited to 1 to 6 in the Inspector, and its
 * rigged roll sequence. GetBrain creates a TutorialHumanBrain, whose Setup reads these values.
 */
namespace Zalnorel.Backgammon.AI
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "AI/Tutorial Human Brain", fileName = "New TutorialHumanBrain")]
    public class TutorialHumanBrainConfiguration : HumanBrainConfiguration
    {
        [Header("Tutorial")]
        [Range(1, 6)]
        public int initiativeRoll;

        public RiggedRoll[] rolls;

        public override PlayerBrain GetBrain()
        {
            return new TutorialHumanBrain();
        }
    }
}
