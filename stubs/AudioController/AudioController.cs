// Stand-in for the AudioController audio library (global namespace): it keeps the category volumes,
// the music playing and the sounds started, and makes no sound.
using System.Collections.Generic;

public static class AudioController
{
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    static readonly List<string> played = new List<string>();

    /// <summary>The audio item of the music playing, or null.</summary>
    public static string CurrentMusic { get; private set; }

    /// <summary>The sound items started with Play, oldest first.</summary>
    public static IList<string> Played => played.AsReadOnly();

    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;

    /// <summary>The category's volume; 1 until it is set.</summary>
    public static float GetCategoryVolume(string name)
    {
        float volume;
        return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    public static void Play(string audioID) => Play(audioID, 1f, 0f, 0f);

    public static void Play(string audioID, float volume, float delay, float startTime) => played.Add(audioID);

    public static void PlayMusic(string audioID) => PlayMusic(audioID, 1f, 0f, 0f);

    public static void PlayMusic(string audioID, float volume, float delay, float startTime) => CurrentMusic = audioID;

    public static void StopMusic() => StopMusic(0f);

    public static void StopMusic(float fadeOut) => CurrentMusic = null;
}
