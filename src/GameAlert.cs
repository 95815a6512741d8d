/*
 * Builds a message alert from a prefab with one button per title. Show fills in the message,
 * stores the titles and handler, and can keep the alert across scene loads. Start runs after Show
 * has returned and creates the buttons. Clicking any button passes its label to the handler and
 * closes the alert.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class GameAlert : PresentableCanvas
{
    // Called when the dialog is dismissed
    private Action<string> completionHandler;

    [SerializeField]
    private TextMeshProUGUI messageLabel;

    [SerializeField]
    private RectTransform buttonContainer;

    [Header("Prefabs")]
    [SerializeField]
    private AlertButton alertButtonPrefab;

    private string[] buttonTitles;

    /// <summary> Instantiates a new alert with the provided message and an "OK" button.</summary>
    public static void Show(string message, Action<string> handler = null)
    {
        Show(message, new string[] { "OK" }, handler);
    }

    public static void Show(string message, string[] buttonTitles, Action<string> handler = null, bool persist = false)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/GameAlert");
        GameObject obj = GameObject.Instantiate(prefab);
        GameAlert alert = obj.GetComponent<GameAlert>() as GameAlert;

        alert.messageLabel.text = message;
        alert.buttonTitles = buttonTitles;
        alert.completionHandler = handler;
        // DontDestroyOnLoad keeps the instantiated alert alive when a new scene loads.
        if (persist)
            DontDestroyOnLoad(obj);

    }

    void Start()
    {
        // An empty titles array creates no buttons.
        for (int i = 0; i < this.buttonTitles.Length; i++)
        {
            AlertButton btn = Instantiate<AlertButton>(this.alertButtonPrefab);
            btn.label = this.buttonTitles[i];
            // btn is declared inside the loop, so each lambda captures its own button and reports
            // that button's label.
            btn.onclick.AddListener(() => { this.Dismiss(btn.label); });
            btn.transform.SetParent(this.buttonContainer, false);
        }
    }

    private void Dismiss(string buttonTitle)
    {
        if (completionHandler != null)
        {
            completionHandler(buttonTitle);
        }
        base.Dismiss();
    }

}
