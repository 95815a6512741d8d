/*
 * Singleton that loads scenes and can park async loads at the activation step to resume later.
 * Parked operations are keyed by scene name. LoadScene, LoadSceneAsync and ChangeScene check that
 * map first and resume a parked load instead of starting a new one. Otherwise ChangeScene passes
 * through a scene named Loading, may show an interstitial, and activates the target only when both
 * are done. Every active-scene change replaces the map with an empty one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zalnorel.Backgammon.UI;

public class SceneOverlord : MonoBehaviour
{
    private static SceneOverlord instance;

    public static SceneOverlord Instance { get { return instance; } }
    Dictionary<string, AsyncOperation> preloadedScene = new Dictionary<string, AsyncOperation>();

    private void Awake()
    {
        // A later copy destroys itself, so the first instance survives scene loads and keeps the
        // event subscription.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.activeSceneChanged += CleanPreloadedScenes;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static and unsubscribes; a duplicate destroyed
        // in Awake never subscribed.
        if (instance == this)
        {
            instance = null;
            SceneManager.activeSceneChanged -= CleanPreloadedScenes;
        }
    }

    public void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (preloadedScene.ContainsKey(sceneName))
        {
            ResumePreloaded(sceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneName, mode);
        }
    }

    public AsyncOperation LoadSceneAsync(string sceneName, bool allowSceneActivation = true, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (preloadedScene.ContainsKey(sceneName))
        {
            // If activation is allowed, the parked operation is resumed. Otherwise it is removed
            // from the map and returned still held, and the caller must set allowSceneActivation.
            return allowSceneActivation ? ResumePreloaded(sceneName) : PopPreloaded(sceneName);
        }
        else
        {
            AsyncOperation semAsyncOp = SceneManager.LoadSceneAsync(sceneName, mode);
            semAsyncOp.allowSceneActivation = allowSceneActivation;
            return semAsyncOp;
        }
    }

    public void ChangeScene(string sceneName, bool allowInterstitial = false)
    {
        if (preloadedScene.ContainsKey(sceneName))
        {
            ResumePreloaded(sceneName);
        }
        else
        {
            StartCoroutine(SceneLoading(sceneName, allowInterstitial));
        }
    }

    private IEnumerator SceneLoading(string sceneName, bool allowInterstitial)
    {
        Scene activeScene = SceneManager.GetActiveScene();

        // Loading is loaded in Single mode and replaces the current scene.
        AsyncOperation loadNext = LoadSceneAsync("Loading", true);

        while (!loadNext.isDone)
        {
            yield return null;
        }

        bool showingAd = false;
        if (allowInterstitial && AdManager.HasInterstitial())
        {
            showingAd = true;
            AdManager.ShowInterstitialAd(() =>
            {
                showingAd = false;
            });
        }

        // Activation is held back, so this load cannot finish until both the load and any ad are
        // done.
        loadNext = LoadSceneAsync(sceneName, false);
        PercentageController.Instance.SetOperation(loadNext);
        // Keeps waiting while the load is under 0.9 or an ad still shows, so the scene activates
        // only once both are done.
        while (loadNext.progress < 0.9f || (showingAd == true))
        {
            yield return null;
        }

        loadNext.allowSceneActivation = true;
    }

    private IEnumerator UnloadScene(string sceneName)
    {
        yield return null;
        AsyncOperation unloadOp = SceneManager.UnloadSceneAsync(sceneName);

        while (!unloadOp.isDone)
        {
            yield return null;
        }
    }


    public void PreloadScene(string sceneName)
    {
        // The map holds one operation per name, so a second preload of the same name is refused
        // with a warning.
        if (preloadedScene.ContainsKey(sceneName))
        {
            Debug.LogWarning("Can't preload a scene if there is already an instance of it preloaded.");
        }
        else
        {
            // With activation disabled, Unity stops the operation at 0.9 progress until
            // allowSceneActivation is set.
            AsyncOperation loadOp = LoadSceneAsync(sceneName, false);
            preloadedScene.Add(sceneName, loadOp);
        }
    }

    private AsyncOperation ResumePreloaded(string sceneName)
    {
        if (preloadedScene.ContainsKey(sceneName))
        {
            Debug.Log("Resuming scene " + sceneName + " loading.");

            // Popping removes the entry first, so a parked scene can be resumed only once.
            AsyncOperation preloaded = PopPreloaded(sceneName);
            preloaded.allowSceneActivation = true;
            return preloaded;
        }

        Debug.LogError("Can't resume loading scene " + sceneName + " as it was never preloaded.");
        return null;
    }

    private AsyncOperation PopPreloaded(string sceneName)
    {
        if (preloadedScene.ContainsKey(sceneName))
        {
            Debug.Log("Poping scene " + sceneName + " loading.");
            AsyncOperation preloaded = preloadedScene[sceneName];
            preloadedScene.Remove(sceneName);
            return preloaded;
        }

        Debug.LogError("There is no preloaded scene named" + sceneName);
        return null;
    }

    private void CleanPreloadedScenes(Scene oldScene, Scene newScene)
    {
        // Replacing the map drops every reference to parked operations; nothing is activated or
        // unloaded here.
        preloadedScene = new Dictionary<string, AsyncOperation>();
    }
}
