// Stand-in for the engine's audio: AudioClip (a length only), AudioSource (its time runs while it plays, wraps
// when looping and stops at the clip's end otherwise; nothing is heard), AudioListener, and the AudioMixer of
// UnityEngine.Audio holding named values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int samples, frequency;

		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { objectName = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		bool playing;
		float position;
		float delay;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPlaying { get { return playing; } }

		public float time { get { return position; } }

		// From the start; a source that is not active and enabled, or has no clip, does not play.
		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if (m_Clip == null || !isActiveAndEnabled) return;
			playing = true;
			position = 0f;
			this.delay = Math.Max(0f, delay);
		}

		public void Stop()
		{
			playing = false;
			position = 0f;
			delay = 0f;
		}

		internal void Advance(float dt)
		{
			if (!playing) return;
			if (m_Clip == null)
			{
				Stop();
				return;
			}
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
				delay = 0f;
			}
			float length = m_Clip.length;
			position += dt * Math.Abs(m_Pitch);
			if (position < length) return;
			if (m_Loop && length > 0f) position %= length;
			else Stop();
		}

		internal override void OnEngineEnable()
		{
			if (m_PlayOnAwake && m_Clip != null) Play();
		}

		internal override void OnEngineDisable() { Stop(); }
	}

	public class AudioListener : Behaviour
	{
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		// A value never set reads 0 (and false).
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}
