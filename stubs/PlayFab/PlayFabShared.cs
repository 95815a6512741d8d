// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.SharedModels): error, error codes, settings
// and the request/result base classes the game's code uses. See PlayFabServer.cs for the server side.
using System.Collections.Generic;
using System.Text;

namespace PlayFab.SharedModels
{
    /// <summary>Base of every request model.</summary>
    public class PlayFabRequestCommon
    {
    }

    /// <summary>Base of every result model; CustomData is that of the call.</summary>
    public class PlayFabResultCommon
    {
        public object CustomData;
    }
}

namespace PlayFab
{
    /// <summary>The error codes the game and the stand-in server use.</summary>
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        AccountBanned = 1002,
        InvalidFacebookToken = 1013,
        ItemNotFound = 1047,
        InsufficientFunds = 1059,
        StoreNotFound = 1071,
        NoRemainingUses = 1082,
        WrongVirtualCurrency = 1090,
        WrongPrice = 1091,
        NotAuthenticated = 1074,
        InvalidReceipt = 1106,
        ServiceUnavailable = 1123,
        CatalogNotFound = 1042,
        ItemNotOwned = 1093
    }

    /// <summary>Where the requests go; only set by the game, read by nobody here.</summary>
    public enum WebRequestType
    {
        UnityWww
    }

    public static class PlayFabSettings
    {
        public static string TitleId = "BGSTUB";
        public static WebRequestType RequestType;
        public static bool CompressApiData = true;
    }

    /// <summary>A failed call, as handed to the onError callback.</summary>
    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails = new Dictionary<string, List<string>>();

        public override string ToString()
        {
            return GenerateErrorReport();
        }

        public string GenerateErrorReport()
        {
            var sb = new StringBuilder();
            sb.Append(Error).Append(" (").Append(HttpCode).Append("): ").Append(ErrorMessage);
            if (ErrorDetails != null)
                foreach (var pair in ErrorDetails)
                    foreach (var msg in pair.Value)
                        sb.Append("\n").Append(pair.Key).Append(": ").Append(msg);
            return sb.ToString();
        }
    }
}
