/*
 * Plays clips by name as one-shots through the single AudioSource added in Awake, and pauses or
 * resumes all audio at once through the global AudioListener.pause flag.
 */
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private static SoundManager instance;
	public static SoundManager Instance { get { return instance; } }

	/// <summary>The game's clips; blank placeholders.</summary>
	private AudioClip[] clips = { AudioClip.Create("BuyClick", 1, 1, 44100, false) };
	private AudioSource source;

	void Awake() {
		instance = this;
		source = gameObject.AddComponent<AudioSource>();
	}

	public void PauseAllSounds() {
		AudioListener.pause = true;
	}

	public void ResumeAllSounds() {
		AudioListener.pause = false;
	}

	public void Play(string clipName) {
		source.PlayOneShot(Array.Find(clips, clip => clip.name == clipName));
	}
}
