/*
 * One row in the debug A/B test list. It shows a test's name and the bucket stored locally for it.
 * Its buttons step that bucket forward or back, save it, log a PlayerJoinedABTest event with the
 * test's name, cohort and value, and redraw the row.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugABTestEntry : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI NameLabel;

    [SerializeField]
    private TextMeshProUGUI BucketLabel;

    private ABTest Test;

    public void Init(ABTest test)
    {
        this.Test = test;
        this.Refresh();
    }

    void Refresh()
    {
        this.NameLabel.text = this.Test.name;
        var bucket = LocalUserSettings.GetTestBucket(this.Test.name);
        // A negative stored bucket means no bucket, shown as None.
        if (bucket < 0)
        {
            this.BucketLabel.text = "None";
            return;
        }

        this.BucketLabel.text = string.Format("{0}: {1}", this.Test.NameForBucket(bucket), this.Test.ValueForBucket(bucket));
    }

    public void NextButton()
    {
        var bucket = LocalUserSettings.GetTestBucket(this.Test.name);
        // Wraps around: with 3 buckets, 2 goes to 0, and a stored -1 goes to 0.
        bucket = (bucket + 1) % this.Test.NumberOfBuckets;
        LocalUserSettings.SetTestBucket(this.Test.name, bucket);
        var id = "PlayerJoinedABTest";
        var param = new Dictionary<string, object>();
        param.Add("Name", this.Test.name);
        param.Add("Bucket", bucket);
        param.Add("Cohort", this.Test.NameForBucket(bucket));
        param.Add("Value", this.Test.ValueForBucket(bucket));
        PlayFabManager.LogEvent(id, param);
        this.Refresh();
    }

    public void PrevButton()
    {
        var bucket = LocalUserSettings.GetTestBucket(this.Test.name);
        // Adding NumberOfBuckets before the last modulo keeps the result non-negative, because the
        // C# % operator keeps the sign. With 3 buckets, 0 gives (-1 % 3 + 3) % 3 = 2.
        bucket = ((bucket - 1) % this.Test.NumberOfBuckets + this.Test.NumberOfBuckets) % this.Test.NumberOfBuckets;
        LocalUserSettings.SetTestBucket(this.Test.name, bucket);
        var id = "PlayerJoinedABTest";
        var param = new Dictionary<string, object>();
        param.Add("Name", this.Test.name);
        param.Add("Bucket", bucket);
        param.Add("Cohort", this.Test.NameForBucket(bucket));
        param.Add("Value", this.Test.ValueForBucket(bucket));
        PlayFabManager.LogEvent(id, param);
        this.Refresh();
    }
}
