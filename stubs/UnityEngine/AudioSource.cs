// Stands in for UnityEngine.AudioSource: nothing is heard. A source holds the clip it plays; each clip that it plays once
// while not muted is told to OneShotStarted, so that example/Play can print it.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public static event Action<AudioSource, AudioClip> OneShotStarted;

		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }

		public void PlayOneShot(AudioClip shot)
		{
			if (!mute && OneShotStarted != null) OneShotStarted(this, shot);
		}
	}
}
