/*
 * Holds the sfx, music and vibration switches, stores them under short JSON keys, and on load
 * pushes the two sound switches into the session's audio mixer.
 */
using UnityEngine;
using UnityEngine.UI;


public class SettingsManager : MonoBehaviour {

	public UnityKeyValuePair<string, bool> sfx = new UnityKeyValuePair<string, bool>("sfx", true);

	public UnityKeyValuePair<string, bool> music = new UnityKeyValuePair<string, bool>("mu", true);

	public UnityKeyValuePair<string, bool> vibration = new UnityKeyValuePair<string, bool>("vi", false);

	/// <summary>
	/// Keys missing from the JSON keep their current values. An enabled switch sets its mixer
	/// parameter to SoundManager's maximum, and a disabled one sets it to -80 dB. sfx drives
	/// Master_Volume, not a separate effects parameter. Vibration is only stored.
	/// </summary>
	public void loadJSONObject(JSONObject json){

		// Sound effects
		if(json.HasField(sfx.Key)){
			sfx.Value = json[sfx.Key].b;
		}

		// Music
		if(json.HasField(music.Key)){
			music.Value = json[music.Key].b;
		}

		//Vibration
		if(json.HasField(vibration.Key)){
			vibration.Value = json[vibration.Key].b;
		}
		
		//Set up settings
		if(sfx.Value){
			Pipesession.instance.audioMixer.SetFloat("Master_Volume",Pipeline.instance.soundManager.maxMixerMasterVolume);
		}else{
			Pipesession.instance.audioMixer.SetFloat("Master_Volume", -80f);
		}

		if(music.Value){
			Pipesession.instance.audioMixer.SetFloat("Music_Volume", Pipeline.instance.soundManager.maxMixerMusicVolume);
		}else{
			Pipesession.instance.audioMixer.SetFloat("Music_Volume", -80f);
		}

	}

	public JSONObject getJSONObject(){
		JSONObject retJSON = new JSONObject();
		retJSON.AddField(sfx.Key, sfx.Value);
		retJSON.AddField(music.Key, music.Value);
		retJSON.AddField(vibration.Key, vibration.Value);
		return retJSON;
	}
}
