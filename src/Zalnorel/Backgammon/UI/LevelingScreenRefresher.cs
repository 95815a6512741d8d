/*
 * On Start, fetches the shared user if it is not set yet. Only when the leveling screen director
 * reports nothing to show does it call AddExperience with 0.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class LevelingScreenRefresher : MonoBehaviour
    {
        private User user;

        private void Start()
        {
            RefreshLevelUI();
        }

        private void RefreshLevelUI()
        {
            if (user == null)
                user = User.Instance;

            if (!LevelingScreenDirector.NeedToShow)
            {
                user.AddExperience(0);
            }
        }
    }
}
