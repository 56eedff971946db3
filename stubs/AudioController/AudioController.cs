// Stand-in for the AudioController audio plugin: headless, so calls are recorded only.
using StandIn;

/// <summary>
/// Each call only appends its name and arguments as one line to Device.Calls; nothing plays.
/// </summary>
public static class AudioController
{
    public static void Play(string audioId)
    {
        Device.Record("Audio.Play", audioId);
    }

    public static void PlayMusic(string audioId)
    {
        Device.Record("Audio.PlayMusic", audioId);
    }

    public static void StopMusic(float fadeOut = 0)
    {
        Device.Record("Audio.StopMusic", fadeOut);
    }

    public static void PauseMusic(float fadeOut)
    {
        Device.Record("Audio.PauseMusic", fadeOut);
    }

    public static void UnpauseMusic(float fadeIn)
    {
        Device.Record("Audio.UnpauseMusic", fadeIn);
    }
}
