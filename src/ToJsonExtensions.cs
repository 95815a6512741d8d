/*
 * Serializes any object to JSON through Json.NET, either compact or indented for reading.
 */
using UnityEngine;
using Newtonsoft.Json;

public static class ToJsonExtensions {
	public static string ToJson(this object o) {
        return JsonConvert.SerializeObject(o);
	}

    public static string ToJsonPretty(this object o) {
        return JsonConvert.SerializeObject(o, Formatting.Indented);
    }
}
