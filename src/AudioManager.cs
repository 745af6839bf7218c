/*
 * Plays background music and one-shot sound effects on two separate AudioSources, so effects sound
 * alongside the music. Other scripts reach one instance through getInstance, which Awake sets and
 * a scene search fills in if asked before any Awake.
 */
using UnityEngine;
public enum SOUNDEFFECT { LEVELCOMPLETE, SUCCESS }
/// <summary>
/// Background music and sound effects, each on its own AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioSource effectsSource;
    public AudioClip levelCompleteClip;
    public AudioClip successClip;
    private static AudioManager _instance = null;

    public static AudioManager getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each Awake overwrites the instance, so with several managers the last one to wake is used.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    public void UpdateMusic(bool play)
    {
        if (play)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.Stop();
        }
    }

    /// <summary>
    /// Any value other than LEVELCOMPLETE plays the success clip.
    /// </summary>
    public void PlayEffect(SOUNDEFFECT effect)
    {
        if (effect == SOUNDEFFECT.LEVELCOMPLETE)
        {
            effectsSource.PlayOneShot(levelCompleteClip);
        }
        else
        {
            effectsSource.PlayOneShot(successClip);
        }
    }
}
