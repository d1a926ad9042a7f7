/*
 * Plays the game scene's music and sound effects through separate audio sources. Music has one
 * volume and all effect sources share another, and each volume is written to player preferences
 * when it is set. Alien speech is the only timed sound: each play starts a coroutine that pauses
 * it after the given duration, unless a newer play has started since.
 */
using UnityEngine;
using System.Collections;

public class GameSceneAudioController : MonoBehaviour 
{
    #region Public Fields
    public GameSceneController SceneController;
    public AudioSource Music;
    public AudioSource Select;
    public AudioSource ToggleOn;
    public AudioSource ToggleOff;
    public AudioSource Rewind;
    public AudioSource Explosion;
    public AudioSource Pop;
    public AudioSource Whoosh;
    public AudioSource Suck;
    public AudioSource AlienSpeech;
    #endregion

    #region Private Properties
    private float alienSpeechCheck;
    #endregion

    #region Engine Functions
    private void Start () 
    {
	}
    #endregion

    #region Public Methods

    /// <summary>
    /// Stores the value under MusicVolume so GameSceneController.LoadSettings can read it back when
    /// the scene next starts.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        Music.volume = volume;
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }
    
    /// <summary>
    /// All nine effect sources get the same volume, which is stored under SfxVolume.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        Select.volume = volume;
        ToggleOn.volume = volume;
        ToggleOff.volume = volume;
        Explosion.volume = volume;
        Rewind.volume = volume;
        Pop.volume = volume;
        Whoosh.volume = volume;
        Suck.volume = volume;
        AlienSpeech.volume = volume;
        PlayerPrefs.SetFloat("SfxVolume", volume);
    }

    public void PlaySelectSound()
    {
        Select.Play();
    }

    public void PlayToggleSound(bool on)
    {
        if(on)
        {
            ToggleOn.Play();
        }
        else
        {
            ToggleOff.Play();
        }
    }

    public void PlayRewindSound()
    {
        Rewind.Play();
    }

    public void PlayExplosionSound()
    {
        Explosion.Play();
    }

    public void PlayPopSound()
    {
        Pop.Play();
    }

    public void PlayWhooshSound()
    {
        Whoosh.Play();
    }

    public void PlaySuckSound()
    {
        Suck.Play();
    }

    public void PlayAlienSpeech(float duration)
    {
        AlienSpeech.Play();
        // A random token marks this play, and a coroutine pauses the source only if its token is
        // still the latest. Example: a play lasting 3 s, then another after 2 s lasting 3 s. The
        // first wait ends at 3 s, finds a new token and does nothing. The second play is paused at
        // 5 s.
        alienSpeechCheck = Random.Range(float.MinValue, float.MaxValue);
        StartCoroutine(PauseAudioSourceAfterTime(AlienSpeech, duration, alienSpeechCheck));
    }

    public IEnumerator PauseAudioSourceAfterTime(AudioSource source, float duration, float check)
    {
        yield return new WaitForSeconds(duration);
        if(alienSpeechCheck == check)
        {
            source.Pause();
        }

    }
    #endregion
}
