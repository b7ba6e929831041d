using UnityEngine;

/// <summary>
/// The stage's sound channels: engine AudioSources at FPSaveManager.volumeSfx for effects, and the
/// music, which FadeMusic turns down to silence over time.
/// </summary>
public class FPAudio : MonoBehaviour
{
    static FPAudio channels;

    public AudioSource music;
    AudioSource sfx;
    AudioSource staticSfx;
    bool fadingMusic;

    static FPAudio Channels()
    {
        if (channels == null)
        {
            GameObject obj = new GameObject("FPAudio");
            channels = obj.AddComponent<FPAudio>();
            channels.music = obj.AddComponent<AudioSource>();
            channels.sfx = obj.AddComponent<AudioSource>();
            channels.staticSfx = obj.AddComponent<AudioSource>();
        }
        return channels;
    }

    public static void PlaySfx(AudioClip sfx)
    {
        Play(Channels().sfx, sfx);
    }

    /// <summary>Plays on a channel of its own, so it is not cut by other effects.</summary>
    public static void PlayStaticSfx(AudioClip sfx)
    {
        Play(Channels().staticSfx, sfx);
    }

    static void Play(AudioSource channel, AudioClip sfx)
    {
        channel.volume = FPSaveManager.volumeSfx;
        channel.PlayOneShot(sfx);
    }

    public static void FadeMusic()
    {
        Channels().fadingMusic = true;
    }

    void Update()
    {
        if (fadingMusic)
            music.volume = Mathf.Max(music.volume - 0.01f * FPStage.deltaTime, 0);
    }
}
