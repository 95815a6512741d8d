using UnityEngine;

/// <summary>
/// The object that has this component will open the google play store for this game
/// </summary>
public class StoreOpener : MonoBehaviour {
    public CrossPromotionInfo info;

    /// <summary>
    /// Passes googlePLayID straight to OpenURL, so it must hold a full URL.
    /// </summary>
    public void OpenLink()
    {
        Application.OpenURL(info.googlePLayID);
    }

    public void SetInfo(CrossPromotionInfo info)
    {
        this.info = info;
    }
}
