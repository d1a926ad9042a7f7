/*
 * Plays the menu's select sound on request; the music source is held here but not played by this
 * code.
 */
using UnityEngine;

public class MainMenuAudioController : MonoBehaviour
{
	public AudioSource select;
	public AudioSource music;

	public void PlaySelectSound()
	{
		select.Play ();
	}
}
