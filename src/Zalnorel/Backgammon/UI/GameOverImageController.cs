/*
 * Sets the Image on this object to the sprite for the last game's result, read once at Start from
 * LevelingController.win_Type.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.UI {
    
    public class GameOverImageController : MonoBehaviour {

        [SerializeField]
        private Sprite lost, victory, gammon, backgammon;

        private UnityEngine.UI.Image image;
        
        private void Start () {
            
            image = GetComponent<UnityEngine.UI.Image>();

            // A win type other than these four leaves the sprite as it already was.
            if(LevelingSystem.LevelingController.Instance.win_Type == WinType.LOST){
                image.sprite = lost;
            }else if(LevelingSystem.LevelingController.Instance.win_Type == WinType.VICTORY){
                image.sprite = victory;
            }else if(LevelingSystem.LevelingController.Instance.win_Type == WinType.GAMMON){
                image.sprite = gammon;
            }else if(LevelingSystem.LevelingController.Instance.win_Type == WinType.BACKGAMMON){
                image.sprite = backgammon;
            
            }
        }
        
    }

}
