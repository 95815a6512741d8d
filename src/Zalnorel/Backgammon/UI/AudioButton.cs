/*
 * Plays the sound effect named by audioID through the shared AudioManager whenever the Button on
 * the same object is clicked.
 */
namespace Zalnorel.Backgammon.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using global::Zalnorel.Backgammon.Audio;

    public class AudioButton : MonoBehaviour
    {
        AudioManager audioManager;        
        Button btn;

        public string audioID;

        void Start()
        {            
            this.audioManager = AudioManager.Instance;

            btn = this.GetComponent<Button>();

            // Without a Button component nothing is hooked up, so no sound plays.
            if(btn != null)
                btn.onClick.AddListener(this.PlaySound);
        }

        private void PlaySound()
        {
            this.audioManager.PlaySFX(this.audioID);
        }
    }
}
