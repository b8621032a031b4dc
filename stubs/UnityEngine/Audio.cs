// Stand-in for the Unity engine: AudioClip and AudioSource (state only, no sound).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>The last clip given to PlayOneShot.</summary>
		public AudioClip lastOneShot { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
	}
}
