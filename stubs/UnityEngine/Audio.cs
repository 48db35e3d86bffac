// Stand-in for Unity's audio (no sound here): an AudioSource plays its clip for the clip's length
// in game time, or until stopped when it loops; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>How long a blank clip (sound is not here) plays, in seconds.</summary>
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour, IFrameTicker
	{
		float left;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; left = clip != null ? clip.length : 0f; }
		public void Stop() { isPlaying = false; }

		void IFrameTicker.Tick(float dt)
		{
			if (!isPlaying || loop) return;
			left -= dt;
			if (left <= 0f) isPlaying = false;
		}
	}
}
