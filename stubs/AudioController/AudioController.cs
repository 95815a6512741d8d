// Stand-in for the AudioController audio library (global namespace): there is no audio output here,
// so volumes, sounds and music are accepted and nothing is played.
public static class AudioController
{
    public static void SetCategoryVolume(string name, float volume) { }

    public static void Play(string audioID) => Play(audioID, 1f, 0f, 0f);

    public static void Play(string audioID, float volume, float delay, float startTime) { }

    public static void PlayMusic(string audioID, float volume, float delay, float startTime) { }

    public static void StopMusic(float fadeOut) { }
}
