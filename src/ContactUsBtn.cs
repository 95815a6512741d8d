using UnityEngine;
using UnityEngine.UI;
using PlayFab;

public class ContactUsBtn : MonoBehaviour
{

    [SerializeField] GameObject loadingPanel;
    private WebViewImpl currentWebViewImpl;

    /// <summary>
    /// Builds the support URL from title data plus device and player details, opens it in a web
    /// view and shows the loading panel until the view reports it closed.
    /// </summary>
    public void ShowWebView() {
        string url = PlayFabManager.TitleData.contactUsInfo.url;
        string tagsParam = "?tags=" + PlayFabManager.TitleData.contactUsInfo.tags;
        string bundleVersionParam = "&bundleVersion=" + SystemInfoManager.BundleVersion;
        string bundleIdParam = "&bundleId=" + SystemInfoManager.BundleIdentifier;
        string osVersionParam = "&osVersion=" + WWW.EscapeURL(SystemInfo.operatingSystem);
        string deviceTypeParam = "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel);
        string categoryFilter = "&categoryFilter=" + PlayFabManager.TitleData.contactUsInfo.categoryFilter;
        string playfabIdParam = "&playfabId=" + PlayFabManager.PlayFabId;

        // Order matters: tags carries the "?" so it must come first, and every later parameter
        // starts with "&". Only the OS and device strings are escaped; the other values are
        // appended as they are.
        url += tagsParam + bundleVersionParam + bundleIdParam + osVersionParam + deviceTypeParam + categoryFilter + playfabIdParam;

        var request = WebViewRequest.GetRequest(url);
        if (loadingPanel)
            loadingPanel.SetActive(true);
        WebView.Show(request, ShowCompleted);
    }

    public void ShowCompleted(WebViewImpl webViewImpl)
    {

        // A null result means no view was created, so no close handler is attached and the
        // loading panel is hidden at once.
        if(webViewImpl == null){
            if (loadingPanel)
                loadingPanel.SetActive(false);
            return;
        }

        currentWebViewImpl = webViewImpl;
        currentWebViewImpl.OnClosedCalled += OnClosedCalled;
    }

    void OnClosedCalled()
    {
        if (loadingPanel)
            loadingPanel.SetActive(false);
        
        // Unsubscribes so a reused view does not call this handler again.
        if(currentWebViewImpl != null)
            currentWebViewImpl.OnClosedCalled -= OnClosedCalled;
        
    }

}
