/*
 * Plays named sounds from inspector presets on two pools of AudioSources, one for UI and one for
 * effects. It takes a free source, or else cuts off the one furthest through its clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public AudioSource[] audioSources_soundEffects;
	public AudioSource[] audioSources_UI;

	public SoundProperties[] soundProperties;

	public float maxMixerSoundEffectsVolume;
	public float maxMixerMusicVolume;
	public float maxMixerUIVolume;
	public float maxMixerMasterVolume = -1;

	[Serializable]
	public class SoundProperties {
		[Space(30)]
		public string name;
		public AudioClip[] sounds;

		public bool uiMixer;
		public float volume = 1f;
		public Vector2 pitchRange = new Vector2(1, 1);
	}

	private Dictionary<string, SoundProperties> soundDic; 

	/// <summary>
	/// Unlike the other managers, names are not checked here, so a null or repeated name makes Add
	/// throw.
	/// </summary>
	private void Awake()
	{
		soundDic = new Dictionary<string, SoundProperties>();
		foreach(SoundProperties s in soundProperties){
			soundDic.Add(s.name, s);
		}
	}

	/// <summary>
	/// Choosing mixer 2 or a uiMixer preset selects the UI pool. A pitch above -4 is used as given,
	/// while -4 or below picks a random pitch from the preset's range. An unknown name plays
	/// nothing.
	/// </summary>
	public void playSound(string soundName, int mixer = 0, float pitch = -4f, float delay = 0f){
		SoundProperties getSound;
		if(soundDic.TryGetValue(soundName, out getSound)){
			AudioSource picked = null;
			float ratio = 0f;
			AudioSource[] sources = (getSound.uiMixer || mixer == 2 ? audioSources_UI : audioSources_soundEffects);
			for(int i = 0; i<sources.Length;i++){
				if(!sources[i].isPlaying || sources[i].clip == null){
					sources[i].clip = getSound.sounds[UnityEngine.Random.Range(0, getSound.sounds.Length)];
					sources[i].volume = getSound.volume;
					sources[i].pitch = (pitch > -4f ? pitch : UnityEngine.Random.Range(getSound.pitchRange.x, getSound.pitchRange.y));
					sources[i].PlayDelayed(delay);
					// Clearing picked stops the fallback below from playing a second copy.
					picked = null;
					break;
				}else{
					if(sources[i].clip != null){
						float cur = sources[i].time/sources[i].clip.length;
						// When every source is busy, the one with the highest time/length ratio is
						// reused, and later sources win ties. With sources at 0.2, 0.9 and 0.5 of
						// their clips, the second one is cut off.
						if(cur >= ratio){
							ratio = cur;
							picked = sources[i];
						}
					}
				}
			}
			if(picked != null){
				picked.clip = getSound.sounds[UnityEngine.Random.Range(0, getSound.sounds.Length)];
				picked.volume = getSound.volume;
				picked.pitch = (pitch > -4f ? pitch : UnityEngine.Random.Range(getSound.pitchRange.x, getSound.pitchRange.y));
				picked.PlayDelayed(delay);
			}
		}
	}

	public void UI_playSound(string soundName){ playSound(soundName, 2,-4f,0f); }
}
