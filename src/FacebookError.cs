/*
 * Turns Facebook SDK login, payment and Graph results into one error type and returns null when
 * the result holds no error. FacebookImage holds an image's width, height and URL.
 */
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class FacebookError {
    public static FacebookError FromResult(ILoginResult result) {
        FacebookError error = null;
        if (result.Error != null) {
            error = new FacebookError();
            // Login errors keep only the message from the result's error entry.
            error.message = (string)result.ResultDictionary["error"];
        }
        return error;
    }

    public static FacebookError FromResult(IPayResult result) {
        FacebookError error = null;
        if (result.Error != null) {
            error = new FacebookError();
            // Payment errors keep only the numeric code.
            error.code = System.Convert.ToInt32(result.ErrorCode);
        }
        return error;
    }

    public static FacebookError FromResult(IGraphResult result) {
        FacebookError error = null;
        // A structured Graph error is preferred: it is serialized back to JSON and read into the
        // opt-in fields below. The plain error string is used only when that error entry is
        // absent.
        if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("error")) {
            var errorJson = JsonConvert.SerializeObject(result.ResultDictionary["error"]);
            error = JsonConvert.DeserializeObject<FacebookError>(errorJson);
        }
        else if (result.Error != null) {
            error = new FacebookError();
            error.message = result.Error;
        }
        return error;
    }

    [JsonProperty]
    public string message;

    [JsonProperty]
    public string type;

    [JsonProperty]
    public int code;

    [JsonProperty]
    public int error_subcode;

    [JsonProperty]
    public string error_subtitle;

    [JsonProperty]
    public string error_user_msg;

    [JsonProperty]
    public string fbtrace_id;
}

[JsonObject]
public class FacebookImage {
    [JsonProperty]
    public int width;

    [JsonProperty]
    public int height;

    [JsonProperty]
    public string url;
}
