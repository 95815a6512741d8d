/*
 * Keeps one lasting instance that stores the account's total play time split into days, hours,
 * minutes and seconds, and formats that split as a clock string. The static GetPlayedTime reads
 * the fields of Instance, so SetPlayTime must have run on a live instance first.
 */
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class PlayTimer : MonoBehaviour
    {
        public delegate void OnTimeChanged();
        public static event OnTimeChanged onTimeChanged;

        private static PlayTimer instance;
        public static PlayTimer Instance
        {
            get { return instance; }
        }
        public int playtime;
        int seconds;
        int minutes;
        int hours;
        int days;

        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Takes the account's total time played, in seconds, and splits it for GetPlayedTime.
        /// </summary>
        public void SetPlayTime(int totalSeconds)
        {
            playtime = totalSeconds;
            // Example: 90061 seconds gives 1 second, 1 minute (1501 % 60), 1 hour (25 % 24) and 1
            // day.
            seconds = playtime % 60;
            minutes = playtime / 60 % 60;
            hours = playtime / 3600 % 24;
            days = playtime / 86400;
        }

        public static string GetPlayedTime()
        {
            string time = string.Empty;
            PlayTimer pt = Instance;
            // Without days the result is HH:MM:SS, such as 3725 seconds giving "01:02:05"; with
            // days a DD: part is added, such as "01:01:01:01". D2 pads to at least two digits, so
            // 100 days still prints three.
            if (pt.days == 0)
            {
                time = pt.hours.ToString("D2") + ":" + pt.minutes.ToString("D2") + ":" + pt.seconds.ToString("D2");
            }
            else
            {
                time = pt.days.ToString("D2") + ":" + pt.hours.ToString("D2") + ":" + pt.minutes.ToString("D2") + ":" + pt.seconds.ToString("D2");
            }
            return time;
        }
    }
}
