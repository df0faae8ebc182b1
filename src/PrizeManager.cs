/*
 * Keeps a name-keyed catalog of prize presets and shows a prize popup for one of them, applying
 * the reward when the popup's PrizeObject invokes its callback. Awake fills prizeDic from the
 * inspector array. award either looks up a preset or takes one directly, instantiates the prefab
 * under prizeUI_Layer and records it in prizeObjects, so inUI reports an open popup. It then sets
 * icon, text and sound before playing the intro. Every reward except roulette is written to the
 * session inventory or career and saved at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrizeManager : MonoBehaviour {
	public GameObject prizeUI_Prefab;
	public Transform prizeUI_Layer;
	public PrizeProperties[] prizes;

	public Dictionary<string, PrizeProperties> prizeDic = new Dictionary<string, PrizeProperties>();
	
	[NonSerialized]
	public List<GameObject> prizeObjects = new List<GameObject>();

	public bool inUI {
		get {
			return prizeObjects.Count > 0;
		}
	}
	
	public enum PrizeType {
		NONE,
		PWR_MAGNET,
		PWR_ENERGY,
		PWR_MULTIPLIER,
		PWR_SHIELD,
		GEMS,
		ROULETTE
	}
	
	[Serializable]
	public class PrizeProperties {
		public string name;
		public PrizeType prizeType;
		public Sprite iconSprite;
		public AudioClip sound;
		/// <summary>
		/// Its meaning depends on the type: minutes added for timed power-ups, count added for
		/// shield, gem amount for gems, or number of roulette intro calls. Zero or less gives no
		/// reward.
		/// </summary>
		public int prizeValue = 1;
		public bool particleSystem = true;
		public Color rarityColor = new Color(1f, 1f, 1f, 1f);
		public float soundVolume = 1f;
		public Vector2 soundPitchRange = new Vector2(1f, 1.1f);
	}

	/// <summary>
	/// A null name is logged and skipped. A repeated name makes Dictionary.Add throw, which stops
	/// the rest of the array from being added.
	/// </summary>
	private void Awake()
	{
		foreach(PrizeProperties p in prizes){
			if(p.name != null){
				prizeDic.Add(p.name, p);
			}else{
				Debug.LogError("Prize Name not configured!");
			}
		}
	}

	public PrizeProperties getPresetPrize(string prizeName){
		PrizeProperties prize;
		if(prizeDic.TryGetValue(prizeName, out prize)){
			return prize;
		}
		Debug.LogError("Could not find preset prize \"" + prizeName + "\" in dictionary!");
		return null;
	}
	
	/// <summary>
	/// An unknown name does nothing and, unlike getPresetPrize, logs nothing.
	/// </summary>
	public void award(string prizeName, Action callback = null, bool autoGiveReward = true){
		PrizeProperties prize;
		if(prizeDic.TryGetValue(prizeName, out prize)){
			award(prize, callback, autoGiveReward);
		}
	}
	
	public void award(PrizeProperties prize, Action callback = null, bool autoGiveReward = true){
		GameObject newObject = Instantiate(prizeUI_Prefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
		prizeObjects.Add(newObject);
		
		newObject.transform.SetParent(prizeUI_Layer, false);
		
		PrizeObject prizeScript = newObject.GetComponent<PrizeObject>();
		if(prizeScript != null){
			prizeScript.callback = () => {
				// When prizeValue is zero or less, or autoGiveReward is false, no reward is
				// applied, but the caller's callback still runs below.
				if(prize.prizeValue > 0 && autoGiveReward){
					switch(prize.prizeType){
						case PrizeType.PWR_MAGNET:
							// TimeSpan(0, n, 0) is n minutes, so a prizeValue of 5 pushes the
							// power-up's date 5 minutes further.
							Pipesession.instance.inventory.get(Inventory.ItemName.SuperMagnet)._date += new TimeSpan(0, prize.prizeValue, 0);
							Pipeline.instance.saveManager.save();
							break;
						case PrizeType.PWR_ENERGY:
							Pipesession.instance.inventory.get(Inventory.ItemName.ExtraEnergy)._date += new TimeSpan(0, prize.prizeValue, 0);
							Pipeline.instance.saveManager.save();
							break;
						case PrizeType.PWR_MULTIPLIER:
							Pipesession.instance.inventory.get(Inventory.ItemName.MultiplierBooster)._date += new TimeSpan(0, prize.prizeValue, 0);
							Pipeline.instance.saveManager.save();
							break;
						case PrizeType.PWR_SHIELD:
							Pipesession.instance.inventory.get(Inventory.ItemName.ShieldProtection)._int += prize.prizeValue;
							Pipeline.instance.saveManager.save();
							break;
						case PrizeType.GEMS:
							Pipesession.instance.career.gems.Value += prize.prizeValue;
							Pipeline.instance.gems.gemEmit(prize.prizeValue);
							Pipeline.instance.saveManager.save();
							break;
						case PrizeType.ROULETTE:
							// Roulette only starts intro once per prizeValue and is the one case
							// that does not save.
							for(int i = 0; i < prize.prizeValue; i++){
								Pipeline.instance.roulette.intro();
							}
							break;
					}
				}
				if(callback != null){
					callback();
				}
			};
			prizeScript.imageIcon.sprite = prize.iconSprite;
			
			Language.Spelling.Prizes.Pack text;
			if(Pipeline.instance.language.instance.prizes.packDic.TryGetValue(prize.prizeType, out text)){
				prizeScript.titleText.text = text.title;
				prizeScript.buttonText.text = text.button;
				// n0 adds group separators and drops decimals, so 1500 shows as 1,500 under an
				// English culture. Without a language pack for the type, the prefab's own texts
				// stay.
				prizeScript.descriptionText.text = string.Format(text.description, prize.prizeValue.ToString("n0"));
			}
			
			prizeScript.intro();

			if(prize.sound != null){
				prizeScript.prizeAudioSource.clip = prize.sound;
				prizeScript.prizeAudioSource.pitch = UnityEngine.Random.Range(prize.soundPitchRange.x, prize.soundPitchRange.y);
				prizeScript.prizeAudioSource.volume = prize.soundVolume;
				prizeScript.prizeAudioSource.Play();
			}else{
				// With no clip, the shared award sound plays through SoundManager on mixer 1 with
				// pitch -4, which there means a random pitch from that sound's range.
				Pipeline.instance.soundManager.playSound("award", 1, -4f, 0f);
			}
		}
	}
}
