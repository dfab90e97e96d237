// Stand-in for Unity's AudioSource, AudioListener and AudioClip: hold volume, mute, pause and what plays; no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool loop;
		public AudioClip clip;
		bool playing;

		public bool isPlaying { get { return playing; } }

		/// <summary>The clips started with PlayOneShot, for the host to show.</summary>
		public AudioClip lastOneShot;

		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { lastOneShot = oneShot; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}
}
