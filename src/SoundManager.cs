using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : SingletonMono<SoundManager>
{
    public static SoundManager getInstance()
    {
        return Instance;
    }

    /// <summary>
    /// Plays a sound from Resources; a missing one is logged.
    /// </summary>
    public void PlaySfxByName(string name)
    {
        SingletonMono<GameManager>.Instance.LoadBuiltinSound(name, Debug.LogError, clip => GetComponent<AudioSource>().PlayOneShot(clip));
    }
}
