/*
 * Shows a message above a row of buttons built from a title array, and reports which title was
 * pressed. Show instantiates the prefab and sets the text, titles and handler at once, and Start,
 * which runs afterwards, creates one button per title. Pressing a button passes its label to the
 * handler and closes the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class ReviewMeCanvas : PresentableCanvas {
    [Header("Prefabs")]
    [SerializeField] private AlertButton alertButtonPrefab;

    [Header("Components")]
    [SerializeField] private TextMeshProUGUI messageLabel;
    [SerializeField] private RectTransform buttonContainer;

    [SerializeField] private Image characterImage;
    [SerializeField] private Sprite characterClappingSprite;

    private string[] buttonTitles;

    private Action<string> completionHandler;

    // Start is called before the first frame update
    void Start()
    {   
        // buttonTitles must be set before Start runs, which Show does right after Instantiate.
        for (int i = 0; i < buttonTitles.Length; i++) {
            var btn = Instantiate<AlertButton>(alertButtonPrefab);
            btn.label = buttonTitles[i];
            // btn is declared inside the loop, so each listener captures its own button and
            // reports that button's label.
            btn.onclick.AddListener(() => {
                Dismiss(btn.label);
            });
            btn.transform.SetParent(buttonContainer, false);
        }
    }

    public void ChangeImageClapping() {
        if (characterClappingSprite != null) {
            characterImage.sprite = characterClappingSprite;
        }
    }

    public static void Show(string message, string[] buttonTitles, Action<string> handler = null) {
        ReviewMeCanvas prefab = Resources.Load<ReviewMeCanvas>("Prefabs/Dialogs/ReviewMeCanvas");
        ReviewMeCanvas popup = UnityEngine.Object.Instantiate<ReviewMeCanvas>(prefab);
        popup.messageLabel.text = message;
        popup.buttonTitles = buttonTitles;
        popup.completionHandler = handler;
    }

    public static void Show(bool changeImage, string message, string[] buttonTitles, Action<string> handler = null) {
        ReviewMeCanvas prefab = Resources.Load<ReviewMeCanvas>("Prefabs/Dialogs/ReviewMeCanvas");
        ReviewMeCanvas popup = UnityEngine.Object.Instantiate<ReviewMeCanvas>(prefab);
        // This overload differs only in swapping in the clapping sprite, and that happens only if
        // one is assigned.
        if (changeImage) {
            popup.ChangeImageClapping();
        }
        popup.messageLabel.text = message;
        popup.buttonTitles = buttonTitles;
        popup.completionHandler = handler;
    }

    private void Dismiss(string buttonTitle) {
        if (completionHandler != null) { completionHandler(buttonTitle); }
        Dismiss();
    }
}
