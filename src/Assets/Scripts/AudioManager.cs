using UnityEngine;

public class AudioManager
{
	public static void PlaySfx(AudioSource source, AudioClip clip)
	{
		PlaySfx(source, clip, 1f);
	}

	public static void PlaySfx(AudioSource source, AudioClip clip, float volume)
	{
		if (source && clip)
			source.PlayOneShot(clip, volume);
	}

	// Plays the clip once in place of the source's music.
	public static void PlayMusicOneShot(AudioSource source, AudioClip clip)
	{
		if (source && clip)
		{
			source.Stop();
			source.clip = clip;
			source.loop = false;
			source.Play();
		}
	}
}
