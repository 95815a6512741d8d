/*
 * ScriptableObject asset, loaded from Resources at the given path, that holds the review prompt's
 * trigger levels, localization keys and per-platform store links. GetSettings logs an error and
 * returns null when the asset is missing.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.Review {

public class ReviewSettings : ScriptableObject {
    public const string path = "Data/ReviewSettings";

    public static ReviewSettings GetSettings() {
        var settings = Resources.Load<ReviewSettings>(path);
        if(settings == null) {
            Debug.LogError("Missing Review Settings. Create a ReviewSettings on the editor by going to Backgammon > Settings > Review");
        }
        return settings;
    }

    #region Editor Variables

    [Header("Show when Reaching levels")]
    public int[] levelsToDisplay;

    [Header("Strings")]
    public string reviewPresentationMessageKey;
    public string reviewPresentationYesKey;
    public string reviewPresentationNoKey;
    [Space]
    public string reviewRequestMessageKey;
    public string reviewRequestYesKey;
    public string reviewRequestNoKey;
    [Space]
    public string reviewConsolationPrizeMessageKey;
    public string reviewConsolationPrizeCollectKey;

    [Header("URLs")]
    public string androidUrl = "https://review.example/app?c=ReviewRequest";
    public string iOSUrl = "https://review.example/app?c=ReviewRequest";
    public string editorUrl = "https://youtu.be/dQw4w9WgXcQ";
    #endregion
}

}
