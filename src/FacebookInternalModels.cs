/*
 * Newtonsoft.Json data shapes for Facebook catalog purchase objects and pay-dialog responses, plus
 * a result wrapper that reports whether a Facebook sign-in succeeded, was cancelled or failed.
 * FacebookPurchaseResponse.FromResult turns a pay result's raw JSON into a response object. The
 * FacebookSigninResult factories build the three sign-in outcomes, and its properties then
 * classify them.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;

#region OpenGraph

[JsonObject]
public class FacebookObject
{
    [JsonProperty] public string id;
}

/// <summary>
/// Opt-in serialization: only members marked JsonProperty are read or written, and that includes
/// the inherited id.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchase : FacebookObject
{
    [JsonProperty] public string title;
    [JsonProperty] public string titlePlural;
    [JsonProperty] public string description;
    [JsonProperty] public string type; 
    [JsonProperty] public string url;
    [JsonProperty] public List<FacebookImage> images;
    [JsonProperty] public FacebookPurchaseData data;

    /// <summary>
    /// Has no JsonProperty, so under opt-in serialization it is never filled from or written to
    /// JSON and must be set in code.
    /// </summary>
    public PlayFab.ClientModels.CatalogItem catalogItem;
    
}

[JsonObject]
public class FacebookPurchaseData
{
    [JsonProperty(PropertyName = "plural_title")] public string pluralTitle;
    [JsonProperty(PropertyName = "is_product_shareable")] public bool isSharable;
    [JsonProperty(PropertyName = "price")] public List<FacebookPrice> prices;
}

[JsonObject]
public class FacebookPrice
{
    [JsonProperty] public float amount;
    [JsonProperty] public string currency;
}

#endregion
#region OrderResponse

[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchaseResponse
{
    [JsonProperty] public string payment_id;
    [JsonProperty] public float amount;
    [JsonProperty] public string currency;
    [JsonProperty] public PurchaseStatus status;
    [JsonProperty] public string signed_request;

    public enum PurchaseStatus
    {
        initiated = 0, completed = 1
    }

    /// <summary>
    /// Returns null when the pay result carries an error. Otherwise the raw JSON is parsed, and the
    /// string enum converter maps a status text such as "completed" onto PurchaseStatus.
    /// </summary>
    public static FacebookPurchaseResponse FromResult(IPayResult result)
    {
        FacebookPurchaseResponse response = null;
        if (result.Error == null)
        {
            response = JsonConvert.DeserializeObject<FacebookPurchaseResponse>(result.RawResult, new Newtonsoft.Json.Converters.StringEnumConverter());
        }
        return response;
    }
}
#endregion

#region GetPlayerStats and FriendSelector

public class FacebookSigninResult
{
    public FacebookError error;
    public bool IsCancelled = false;

    public bool IsInvalidToken
    {
        // True only for an error whose code is 190.
        get { return (error != null && error.code == 190); }
    }

    public bool IsError
    {
        get { return error != null; }
    }

    public string ErrorMessage
    {
        get { return error == null ? null : error.message; }
    }

    public bool IsSuccess
    {
        // A fresh instance from ResultWithSuccess counts as success because it has no error and
        // IsCancelled defaults to false.
        get { return error == null && !IsCancelled; }
    }

    public static FacebookSigninResult ResultWithSuccess()
    {
        return new FacebookSigninResult();
    }

    public static FacebookSigninResult ResultWithError(FacebookError error)
    {
        return new FacebookSigninResult { error = error };
    }

    public static FacebookSigninResult ResultWithCancelled()
    {
        return new FacebookSigninResult { IsCancelled = true };
    }

    /// <summary>
    /// Wraps a plain message in a new FacebookError, so IsError and ErrorMessage behave as they do
    /// for an error returned by Facebook.
    /// </summary>
    public static FacebookSigninResult ResultWithError(string error)
    {
        FacebookSigninResult result = new FacebookSigninResult();
        result.error = new FacebookError();
        result.error.message = error;
        return result;
    }
}

#endregion
