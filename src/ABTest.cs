/*
 * Holds one A/B test read from JSON with opt-in members: its names, its buckets (each a name plus
 * a value of any type) and whether only new users take part. Callers choose a bucket by index and
 * read its name or value through the bounds-checked accessors below.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ABTest
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Bucket
    {
        [JsonProperty]
        public string name;
        [JsonProperty]
        public object value;
    }

	[JsonProperty]
	public string name;
    [JsonProperty]
    public string shortName;
    [JsonProperty]
    public Bucket[] buckets;
    [JsonProperty]
    public bool newUsersOnly;

    public int NumberOfBuckets
    {
        get
        {
            return (buckets == null ? 0 : buckets.Length);
        }
    }

	public string NameForBucket(int index)
    {
        if(index >= buckets.Length || index < 0)
        {
            Debug.LogErrorFormat("Failed to get bucket {0} from test {1}", index, name);
            return "Unknown";
        }
        return buckets[index].name;
    }

    /// <summary>
    /// A negative index returns null silently, while an index past the end logs an error before
    /// returning null; with three buckets, index 3 logs and yields null.
    /// </summary>
    public object ValueForBucket(int index)
    {
        if(index < 0)
        {
            return null;
        }
        else if(index >= buckets.Length)
        {
            Debug.LogErrorFormat("Failed to get bucket {0} from test {1}", index, name);
            return null;
        }
        return buckets[index].value;
    }

}
