using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Facebook sign-in, the signed-in user's name and picture, app events and invites. Initializes the
/// SDK on first use; a user signed in from an earlier session is loaded then.
/// </summary>
public static class FacebookManager
{
    public const string UserStateUpdatedNotification = "FacebookUserStateUpdated";

    public enum ManagerState
    {
        Initializing,
        NotSignedIn,
        LoadingUserData,
        Ready
    }

    static readonly string[] ReadPermissions = { "public_profile", "email", "user_friends" };
    const int ProfilePictureSize = 128;
    const string InviteMessage = "Come and play Backgammon with me!";

    static ManagerState state;

    public static ManagerState State { get { return state; } }

    /// <summary>
    /// The signed-in user once loaded; null while nobody is signed in.
    /// </summary>
    public static FacebookUser CurrentUser { get; private set; }

    public static Sprite ProfileSprite { get; private set; }

    public static bool IsSignedIn
    {
        get { return FB.IsInitialized && FB.IsLoggedIn; }
    }

    static FacebookManager()
    {
        state = ManagerState.Initializing;
        FB.Init(() => {
            if (FB.IsLoggedIn)
            {
                LoadUserData(null);
            }
            else
            {
                state = ManagerState.NotSignedIn;
            }
        });
    }

    /// <summary>
    /// Signs in silently with the token of an earlier session. Returns false, without calling the
    /// handler, when there is no such session.
    /// </summary>
    public static bool SignIn(Action<FacebookSigninResult> handler)
    {
        if (!IsSignedIn)
        {
            return false;
        }
        LoadUserData(handler);
        return true;
    }

    /// <summary>
    /// Shows Facebook's login dialog; the handler is told of success, cancel or error.
    /// </summary>
    public static void ShowLoginUI(Action<FacebookSigninResult> handler)
    {
        FB.LogInWithReadPermissions(ReadPermissions, (ILoginResult result) => {
            if (result.Cancelled)
            {
                handler(FacebookSigninResult.ResultWithCancelled());
            }
            else if (result.Error != null)
            {
                handler(FacebookSigninResult.ResultWithError(FacebookError.FromResult(result)));
            }
            else
            {
                LoadUserData(handler);
            }
        });
    }

    public static void Signout()
    {
        FB.LogOut();
        CurrentUser = null;
        ProfileSprite = null;
        state = ManagerState.NotSignedIn;
    }

    /// <summary>
    /// Asks Facebook for the address of the user's picture at the given size.
    /// </summary>
    public static void GetMyPictureURL(Action<string> handler, int width, int height, Action<FacebookError> onError = null)
    {
        string query = string.Format("/me/picture?redirect=false&width={0}&height={1}", width, height);
        FB.API(query, HttpMethod.GET, (IGraphResult result) => {
            FacebookError error = FacebookError.FromResult(result);
            if (error != null)
            {
                if (onError != null)
                {
                    onError(error);
                }
                return;
            }
            var data = result.ResultDictionary["data"] as IDictionary<string, object>;
            handler(data["url"] as string);
        });
    }

    public static void LogAppEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        if (!FB.IsInitialized)
        {
            return;
        }
        FB.LogAppEvent(eventName, value, parameters);
    }

    /// <summary>
    /// Invites the user's friends to the game; the handler, if any, is told whether it was sent.
    /// </summary>
    public static void SendAppInvite(Action<bool> handler)
    {
        FB.AppRequest(InviteMessage, callback: (IAppRequestResult result) => {
            if (result.Error != null)
            {
                Debug.LogFormat("Facebook invite failed: {0}", result.Error);
            }
            if (handler != null)
            {
                handler(result.Error == null && !result.Cancelled);
            }
        });
    }

    /// <summary>
    /// Reads /me into CurrentUser, then the picture, and tells the handler.
    /// </summary>
    static void LoadUserData(Action<FacebookSigninResult> handler)
    {
        state = ManagerState.LoadingUserData;
        FB.API("/me?fields=id,name,first_name,last_name", HttpMethod.GET, (IGraphResult result) => {
            FacebookError error = FacebookError.FromResult(result);
            if (error != null)
            {
                state = ManagerState.NotSignedIn;
                if (handler != null)
                {
                    handler(FacebookSigninResult.ResultWithError(error));
                }
                return;
            }
            CurrentUser = JsonConvert.DeserializeObject<FacebookUser>(result.RawResult);
            LoadProfileSprite();
            state = ManagerState.Ready;
            NotificationManager.PostNotification(UserStateUpdatedNotification);
            if (handler != null)
            {
                handler(FacebookSigninResult.ResultWithSuccess());
            }
        });
    }

    static void LoadProfileSprite()
    {
        string query = string.Format("/me/picture?type=square&width={0}&height={0}", ProfilePictureSize);
        FB.API(query, HttpMethod.GET, (IGraphResult result) => {
            if (result.Error == null && result.Texture != null)
            {
                Texture2D texture = result.Texture;
                ProfileSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        });
    }
}
