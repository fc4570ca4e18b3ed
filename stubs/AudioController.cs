// Stand-in for the Audio Toolkit's AudioController (a sound device), which is not on this machine: a
// plain stand-in that plays nothing and keeps what was asked of it, for the host to show.
using System.Collections.Generic;

public static class AudioController {
    /// <summary>
    /// "play id" or "stop id", in the order asked.
    /// </summary>
    public static readonly List<string> log = new List<string>();
    /// <summary>
    /// The music that plays, or null.
    /// </summary>
    public static string music;

    public static void Clear () {
        log.Clear();
        music = null;
    }

    public static void Play (string id) {
        log.Add("play " + id);
    }

    public static void Stop (string id) {
        log.Add("stop " + id);
    }

    public static void Stop (string id, float fadeOut) {
        Stop(id);
    }

    public static void PlayMusic (string id) {
        music = id;
    }

    public static void StopMusic (float fadeOut) {
        music = null;
    }
}
