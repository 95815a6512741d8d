using System;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Caches one server time reading and extrapolates from it, so only the first call goes to the
/// network.
/// </summary>
public class PlayFabTimer
{
    static private float timeAtReading = -1;
    static private DateTime serverTime;
    static private Action<PlayFabError> uc;

    static public void GetServerTime(Action<DateTime, PlayFabError> callBack)
    {
        // The -1 sentinel means no reading yet; unscaledTime is never negative, so any stored
        // reading passes this test.
        if (timeAtReading > -1)
        {
            // Unscaled time keeps the estimate unaffected by pause or slow motion; e.g. a reading
            // 90 s ago adds 90 s.
            var approximatedTimeInSeconds = UnityEngine.Time.unscaledTime - timeAtReading;
            callBack(serverTime + TimeSpan.FromSeconds(approximatedTimeInSeconds), null);
        }
        else
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
            {
                serverTime = result.Time;
                timeAtReading = UnityEngine.Time.unscaledTime;
                callBack(serverTime, null);
            }, error =>
            {
                // On failure the callback gets the device's clock with the error and nothing is
                // cached, so the next call retries the request.
                UnityEngine.Debug.LogError(error.ErrorMessage);
                callBack(DateTime.UtcNow, error);
            });
        }
    }
}
