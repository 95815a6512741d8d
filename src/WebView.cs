/*
 * Opens a web page in the system browser or in an in-app Android web view. In the editor and on
 * desktop players, Show opens the URL externally and passes null to the handler. Elsewhere it
 * builds a GameObject with the Android component; that component's Start shows an activity overlay
 * and starts plugin initialisation. A request made before onInitComplete runs is queued and loaded
 * in the init callback. Loading sets Time.timeScale to 0, and Close restores it, dismisses the
 * overlay and destroys the object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Text;

public class WebView
{
    public static void Show(WebViewRequest request, Action<WebViewImpl> completionHandler)
    {
		// The local flag is constant false, so only the runtime platform checks choose the branch.
		bool ZALNOREL_IS_EDITOR = false;
		if (ZALNOREL_IS_EDITOR || Application.isEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.OpenURL(request.url);
            if (completionHandler != null)
            {
                completionHandler(null);
            }
        }
        else
        {
            WebViewImpl instance = null;
            GameObject obj = new GameObject();
            // The random hex suffix comes from 1000 up to but not including 10000000. InitInternal
            // passes this name to the Java plugin, and the logs show it.
            obj.name = "WebView_" + UnityEngine.Random.Range(1000, 10000000).ToString("X");

            instance = obj.AddComponent<WebViewAndroid>();

            Debug.LogFormat("New web view: {0} -> {1}: {2}", obj.name, instance.GetType().Name, request.url);

            instance.debugEnabled = false;
            // This runs before the component's Start, so isInitialized is still false and the
            // request is queued.
            instance.LoadRequest(request);
            if (completionHandler != null)
            {
                // The handler gets the instance while its request is still only queued.
                completionHandler(instance);
            }
        }
    }

    /// <summary>
    /// Every override here is empty, so calls through this type have no effect.
    /// </summary>
    class WebViewImplDefault : WebViewImpl
    {
        public override void InitInternal()
        {

        }

        public override void SetCenterPositionWithScale(Vector2 center, Vector2 scale)
        {

        }

        public override void SetMargins(int left, int top, int right, int bottom)
        {

        }

        public override void SetVisibility(bool v)
        {

        }

        protected override void LoadRequestInternal(WebViewRequest request)
        {

        }

        public override void EvaluateJS(string js)
        {

        }

    }

    class WebViewAndroid : WebViewImpl
    {
        AndroidJavaObject webView;

        public override void InitInternal()
        {
            // The plugin object is built with this GameObject's name and must exist before any
            // other call on webView.
            webView = new AndroidJavaObject("com.zalnorel.core.WebViewPlugin", name);

            webView.Call("Init");
        }

        public override void SetCenterPositionWithScale(Vector2 center, Vector2 scale)
        {
        }

        public override void SetMargins(int left, int top, int right, int bottom)
        {
            webView.Call("SetMargins", left, top, right, bottom);
        }

        public override void SetVisibility(bool v)
        {
            webView.Call("SetVisibility", v);
        }

        protected override void LoadRequestInternal(WebViewRequest request)
        {
            if (request.requestType == WebViewRequest.RequestType.GET)
            {
                webView.Call("LoadURL", request.url);
            }
            else
            {
                webView.Call("PostURL", request.url, request.postData);
            }
        }

        public override void EvaluateJS(string js)
        {
            // JavaScript runs by loading a javascript: URL through the same LoadURL call.
            webView.Call("LoadURL", "javascript:" + js);
        }

        protected void OnDestroy()
        {
            // Tells the plugin to release its view, then frees the Java reference.
            webView.Call("Destroy");
            webView.Dispose();
        }
    }
}

public class WebViewRequest
{
    public enum RequestType
    {
        GET,
        POST
    }

    public string url;
    public RequestType requestType;

    public string postData;

    /// <summary>
    /// Private, so requests come only from GetRequest or PostRequest.
    /// </summary>
    WebViewRequest()
    {
    }

    public static WebViewRequest GetRequest(string url)
    {
        WebViewRequest request = new WebViewRequest();
        request.requestType = RequestType.GET;
        request.url = url;
        return request;
    }

    /// <summary>
    /// Joins the pairs into key=value&amp;key=value form, with keys and values URL encoded.
    /// </summary>
    public static WebViewRequest PostRequest(string url, Dictionary<string, string> postData)
    {
        WebViewRequest request = new WebViewRequest();
        request.requestType = RequestType.POST;
        request.url = url;
        Debug.Log(JsonConvert.SerializeObject(postData));
        StringBuilder builder = new StringBuilder();
        // Field order follows dictionary enumeration. Example: {"a":"1","b":"2"} gives "a=1&b=2",
        // with & before every pair but the first.
        foreach (string key in postData.Keys)
        {
            if (builder.Length != 0)
            {
                builder.Append("&");
            }
            builder.AppendFormat("{0}={1}", WWW.EscapeURL(key), WWW.EscapeURL(postData[key]));
        }
        request.postData = builder.ToString();
        Debug.Log("WebViewRequest.postData: " + request.postData);
        return request;
    }
}

public abstract class WebViewImpl : MonoBehaviour
{
    public bool debugEnabled = false;

    WebViewRequest request;
    bool isInitialized = false;

    Action initCompletionHandler;
    Action<WebViewImpl> completionHandler;

    public Action OnClosedCalled;
    ActivityOverlay overlay;

    /// <summary>
    /// Start runs after Show has already called LoadRequest, so the init callback is what picks up
    /// the queued request.
    /// </summary>
    void Start()
    {
        overlay = ActivityOverlay.Show();
        if (debugEnabled)
        {
            Debug.Log("Initializing");
        }
        Init(() =>
        {
            if (debugEnabled)
            {
                Debug.Log("Initialization Complete");
            }
            // Setting the flag before LoadRequest makes that call load directly instead of queuing
            // the request again.
            if (request != null)
            {
                this.isInitialized = true;
                if (debugEnabled)
                {
                    Debug.Log("Loading url post initialzation");
                }
                LoadRequest(this.request);
                this.request = null;
            }
        });
    }

    void onInitComplete(string message)
    {
        if (debugEnabled)
        {
            Debug.Log("onInitComplete: " + message);
        }
        if (initCompletionHandler != null)
        {
            initCompletionHandler();
        }
        // Cleared after the call, so a repeated init message runs the handler only once.
        initCompletionHandler = null;
    }

    void onLoadComplete(string message)
    {
        if (debugEnabled)
        {
            Debug.Log("onLoadComplete: " + message);
        }
        // The view is made visible only when a load-complete message arrives.
        SetVisibility(true);
    }

    void onNavigate(string url)
    {
        if (debugEnabled)
        {
            Debug.Log("onNavigate: " + url);
        }
    }

    void onClosed(string message)
    {
        if (debugEnabled)
        {
            Debug.Log("onClosed: " + message);
        }
        Close();
    }

    public void Init(Action initCompletionHandler)
    {
        this.initCompletionHandler = initCompletionHandler;
        InitInternal();
    }


    public void LoadRequest(WebViewRequest request)
    {
        // Loading pauses the game by setting Time.timeScale to 0; Close sets it back to 1.
        if (isInitialized)
        {
            Time.timeScale = 0f;
            if (debugEnabled)
            {
                Debug.Log("Loading url: " + name);
            }
            LoadRequestInternal(request);
        }
        else
        {
            if (debugEnabled)
            {
                Debug.Log("Queuing url: " + name);
            }
            // Only the latest queued request is kept; an earlier one is replaced.
            this.request = request;
        }
    }

    public void CallFromJS(string message)
    {
        if (debugEnabled)
        {
            Debug.Log("CallFromJS: " + message);
        }
    }

    public abstract void InitInternal();
    public abstract void SetCenterPositionWithScale(Vector2 center, Vector2 scale);
    public abstract void SetMargins(int left, int top, int right, int bottom);

    public abstract void SetVisibility(bool v);
    public abstract void EvaluateJS(string js);
    protected abstract void LoadRequestInternal(WebViewRequest request);

    public void Close()
    {
        if (debugEnabled)
        {
            Debug.Log("Destroying: " + name);
        }
        if (OnClosedCalled != null)
        {
            OnClosedCalled();
        }
        // This is restored only after OnClosedCalled, so that callback still runs with the game
        // paused.
        Time.timeScale = 1f;
        if (overlay != null)
        {
            overlay.Dismiss();
        }
        // Destroying the object triggers OnDestroy, which in the Android component releases the
        // Java view.
        Destroy(this.gameObject);
    }
}
