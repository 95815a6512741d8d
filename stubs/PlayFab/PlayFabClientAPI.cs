// Stand-in for the PlayFab client SDK's PlayFabClientAPI (Unity callback form): every call is handed
// to the in-process server (PlayFabServer) on the next frame, and its callback runs there too.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

namespace PlayFab
{
    /// <summary>
    /// Each call is posted through UnityEngine.Engine.Post and run against PlayFabServer's local
    /// JSON state instead of being sent over HTTP as the PlayFab SDK does. The state is loaded,
    /// changed by the call's work and saved only if that work throws nothing, and only then does a
    /// callback run. The login is kept in sessionId and counts only while PlayFabServer.StatePath
    /// is unchanged, where the SDK keeps a session ticket. extraHeaders is accepted by every method
    /// but never used.
    /// </summary>
    public static class PlayFabClientAPI
    {
        /// <summary>The signed-in player, or null; a session belongs to the server (data folder) it was opened on.</summary>
        static string sessionId;
        static string sessionServer;

        static string playFabId
        {
            get { return sessionServer == PlayFabServer.StatePath ? sessionId : null; }
            set { sessionId = value; sessionServer = PlayFabServer.StatePath; }
        }

        public static bool IsClientLoggedIn()
        {
            return playFabId != null;
        }

        public static void ForgetAllCredentials()
        {
            sessionId = null;
        }

        /// <summary>
        /// Runs <paramref name="work"/> on the server at the start of the next frame and answers
        /// through onSuccess or onError; the stored state is saved after every call.
        /// </summary>
        static void Call<TResult>(PlayFabRequestCommon request, Action<TResult> onSuccess, Action<PlayFabError> onError,
            object customData, bool needsLogin, Func<PlayFabServerState, string, TResult> work) where TResult : PlayFabResultCommon
        {
            UnityEngine.Engine.Post(() =>
            {
                TResult result;
                try
                {
                    if (PlayFabServer.IsOffline)
                        throw new PlayFabServerException(PlayFabErrorCode.ServiceUnavailable, "Could not reach the game server (offline)", 503);
                    // A call made without login fails here later, through onError with
                    // NotAuthenticated (401); the PlayFab SDK throws a PlayFabException at the
                    // call itself.
                    if (needsLogin && playFabId == null)
                        throw new PlayFabServerException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
                    var state = PlayFabServer.LoadState();
                    result = work(state, playFabId);
                    PlayFabServer.SaveState(state);
                }
                catch (PlayFabServerException e)
                {
                    if (onError != null)
                    {
                        var error = new PlayFabError
                        {
                            HttpCode = e.HttpCode,
                            Error = e.Code,
                            ErrorMessage = e.Message
                        };
                        error.ErrorDetails[e.Code.ToString()] = new List<string> { e.Message };
                        onError(error);
                    }
                    return;
                }
                result.CustomData = customData;
                if (onSuccess != null)
                    onSuccess(result);
            });
        }

        static PlayFabAccount Me(PlayFabServerState state, string id)
        {
            PlayFabAccount account;
            if (!state.Accounts.TryGetValue(id, out account))
                throw new PlayFabServerException(PlayFabErrorCode.AccountNotFound, "Account not found", 400);
            return account;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, (LoginResult r) => { playFabId = r.PlayFabId; if (resultCallback != null) resultCallback(r); }, errorCallback, customData, false, (state, id) =>
            {
                if (string.IsNullOrEmpty(request.CustomId))
                    throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, "CustomId is required");
                return PlayFabServer.Login(state, state.CustomIds, request.CustomId, request.CreateAccount == true);
            });
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, (LoginResult r) => { playFabId = r.PlayFabId; if (resultCallback != null) resultCallback(r); }, errorCallback, customData, false, (state, id) =>
            {
                // The access token itself is the account key, with none of the check against
                // Facebook that the PlayFab service makes, so any non-empty string logs in.
                if (string.IsNullOrEmpty(request.AccessToken))
                    throw new PlayFabServerException(PlayFabErrorCode.InvalidFacebookToken, "Facebook access token is missing");
                return PlayFabServer.Login(state, state.FacebookIds, request.AccessToken, request.CreateAccount == true);
            });
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) =>
            {
                if (string.IsNullOrEmpty(request.AccessToken))
                    throw new PlayFabServerException(PlayFabErrorCode.InvalidFacebookToken, "Facebook access token is missing");
                // request.ForceLink is not read: a token held by another player is always refused,
                // and one held by nobody is linked.
                string other;
                if (state.FacebookIds.TryGetValue(request.AccessToken, out other) && other != id)
                    throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, "This Facebook account is linked to another player");
                state.FacebookIds[request.AccessToken] = id;
                return new LinkFacebookAccountResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetTitleData(request));
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetInventory(Me(state, id)));
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetCatalog(request.CatalogVersion));
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetStore(request));
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.Purchase(Me(state, id), request));
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.Consume(Me(state, id), request));
        }

        public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.Unlock(Me(state, id), request));
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetUserData(Me(state, request.PlayFabId ?? id), request));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.UpdateUserData(Me(state, id), request));
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // StatisticNames in the request is ignored and every stored statistic is returned;
            // PlayFab returns only the named ones when names are given.
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetStatistics(Me(state, id), request));
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.UpdateStatistics(Me(state, id), request));
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.WriteEvent(Me(state, id), request));
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.GetProfile(state, request, id));
        }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) =>
            {
                // ImageUrl is not stored; the call only checks that the account exists, where
                // PlayFab sets the player's avatar URL.
                Me(state, id);
                return new EmptyResponse();
            });
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => new GetTimeResult { Time = PlayFabServer.Now });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, (state, id) => PlayFabServer.ExecuteCloudScript(Me(state, id), request));
        }

        /// <summary>Billing is unpaid here, so every receipt is refused.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call<ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, customData, true, (state, id) =>
            {
                throw new PlayFabServerException(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid (no payment was made)");
            });
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call<ValidateIOSReceiptResult>(request, resultCallback, errorCallback, customData, true, (state, id) =>
            {
                throw new PlayFabServerException(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid (no payment was made)");
            });
        }
    }
}
