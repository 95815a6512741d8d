/*
 * A sign-in outcome in which a null error means success. One factory makes a result with no error;
 * the other wraps a given PlayFabError.
 */
using PlayFab;
using PlayFab.SharedModels;

public class PlayFabSigninResult
{
    public PlayFabError error;

    public bool IsError => error != null;
    public bool IsSuccess => error == null;

    /// <summary>
    /// Null on success, since there is no error to read from.
    /// </summary>
    public string ErrorMessage => error == null ? null : error.ErrorMessage;

    public static PlayFabSigninResult ResultWithSuccess()
    {
        return new PlayFabSigninResult();
    }

    /// <summary>
    /// Passing a null error here yields a result that reads as a success.
    /// </summary>
    public static PlayFabSigninResult ResultWithError(PlayFabError error)
    {
        return new PlayFabSigninResult()
        {
            error = error
        };
    }
}
