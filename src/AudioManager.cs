using UnityEngine;

public static class AudioManager {

	static AudioSource source;

	/// <summary>
	/// Plays the clip that Resources holds under this name as a 2D sound, on the AudioSource of an
	/// "AudioManager" object made at the first call. No such clip, no sound.
	/// </summary>
	public static void Play2D(string name) {
		AudioClip clip = Resources.Load(name) as AudioClip;
		if (!clip) {
			return;
		}
		if (!source) {
			source = new GameObject("AudioManager").AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.Play();
	}
}
