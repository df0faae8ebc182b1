/*
 * Keeps a name-keyed catalog of promotion presets and shows a one- or two-button promotion popup
 * for one of them. promote instantiates the prefab, records it in promoObjects so inUI reports an
 * open popup, and parents it to the normal or the on-top layer. It wires the popup's two button
 * actions to the caller's callbacks, routing roulette-ad promotions through the ad service first.
 * Icon, sound, button layout and localized text are set before intro runs, and an instance without
 * a PromoObject is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PromotionsManager : MonoBehaviour {

	public GameObject promoUI_Prefab;
	public Transform promoUI_LayerNormal;
	public Transform promoUI_LayerOnTop;
	public PromotionProperties[] promotions;

	public Dictionary<string, PromotionProperties> promoDic = new Dictionary<string, PromotionProperties>();
	
	[NonSerialized]
	public List<GameObject> promoObjects = new List<GameObject>();

	public bool inUI {
		get {
			return promoObjects.Count > 0;
		}
	}
	
	public enum PromoType {
		NONE,
		AD_DOUBLESCORE,
		AD_1LIFE,
		RANKUP,
		ROULETTE_BUY,
		ROULETTE_BUYAGAIN,
		AD_ROULETTE
	}

	public enum PromoPrefabType {
		SINGLE,
		TWO
	}
	
	[Serializable]
	public class PromotionProperties {
		public string name;
		public PromoType promoType;
		public Sprite iconSprite;
		public PromoPrefabType prefabType;
		public bool normalLayer;
		public AudioClip sound;
		public bool particleSystem = true;
		public float soundVolume = 1f;
		public Vector2 soundPitchRange = new Vector2(1f, 1.1f);
	}

	/// <summary>
	/// A null name is logged and skipped. A repeated name makes Dictionary.Add throw.
	/// </summary>
	private void Awake()
	{
		foreach(PromotionProperties p in promotions){
			if(p.name != null){
				promoDic.Add(p.name, p);
			}else{
				Debug.LogError("Promotion Name not configured!");
			}
		}
	}

	/// <summary>
	/// An unknown preset name is ignored without logging.
	/// </summary>
	public void promote(string presetName, Action<PromoObject> callbackA = null, Action callbackB = null){
		PromotionProperties promo;
		if(promoDic.TryGetValue(presetName, out promo)){
			promote(promo, callbackA, callbackB);
		}
	}

	public void promote(PromotionProperties promo, Action<PromoObject> callbackA = null, Action callbackB = null){
		GameObject newObject = Instantiate(promoUI_Prefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
		promoObjects.Add(newObject);

		PromoObject promoScript = newObject.GetComponent<PromoObject>();

		if(promo.normalLayer){
			newObject.transform.SetParent(promoUI_LayerNormal, false);
		}else{
			newObject.transform.SetParent(promoUI_LayerOnTop, false);
		}

		if(promoScript != null){
			// For AD_ROULETTE the A action shows the roulette ad, so callbackA runs only from the
			// ad's first result action. Other types call callbackA directly with this popup's
			// script so the caller can act on it.
			promoScript.callbackA = () => {
				if(promo.promoType == PromoType.AD_ROULETTE){
					showAd(Pipesession.instance.ads.rouletteAdId, promoScript, callbackA, callbackB);
				}else if(callbackA != null){
					callbackA(promoScript);
				}
			};
			promoScript.callbackB = () => {
				if(callbackB != null){
					callbackB();
				}
			};

			promoScript.imageIcon.sprite = promo.iconSprite;

			if(promo.sound != null){
				promoScript.promoAudioSource.clip = promo.sound;
				promoScript.promoAudioSource.pitch = UnityEngine.Random.Range(promo.soundPitchRange.x, promo.soundPitchRange.y);
				promoScript.promoAudioSource.volume = promo.soundVolume;
				promoScript.promoAudioSource.Play();
			}else{
				Pipeline.instance.soundManager.playSound("promo", 1, -4f, 0f);
			}

			// This runs after the preset icon is set, so the current rank's sprite replaces it. A
			// rank outside the leveling table keeps the preset icon.
			if(promo.promoType == PromoType.RANKUP){
				int rank = (int)Pipesession.instance.career.rank.Value;
				if(rank >= 0 && rank < Pipeline.instance.leveling.ranks.Length && Pipeline.instance.leveling.ranks.Length > 0){
					promoScript.imageIcon.sprite = Pipeline.instance.leveling.ranks[rank].iconSprite;
				}
			}

			// SINGLE hides the A/B pair and uses button1. TWO hides button1 and uses A and B,
			// matching the text assignment further down.
			if(promo.prefabType == PromoPrefabType.SINGLE){
				promoScript.buttonA_Object.SetActive(false);
				promoScript.buttonB_Object.SetActive(false);
			}else if(promo.prefabType == PromoPrefabType.TWO){
				promoScript.button1_Object.SetActive(false);
			}

			Language.Spelling.Promotions.Pack text;
			if(Pipeline.instance.language.instance.promotions.packDic.TryGetValue(promo.promoType, out text)){
				string title = text.title;string description = text.description;

				if(promo.promoType == PromoType.RANKUP){
					int rank = (int)Pipesession.instance.career.rank.Value;
					if(rank >= 0 && rank < Pipeline.instance.language.instance.leveling.ranks.Length && Pipeline.instance.language.instance.leveling.ranks.Length > 0){
						// The description's {0} gets the localized name of the current rank. For
						// the two roulette purchase types it gets the roulette gem cost instead.
						description = string.Format(description, Pipeline.instance.language.instance.leveling.ranks[rank]);
					}
				}else if(promo.promoType == PromoType.ROULETTE_BUY || promo.promoType == PromoType.ROULETTE_BUYAGAIN){
					description = string.Format(description, Pipeline.instance.roulette.gemsCost);
				}

				promoScript.titleText.text = title;
				promoScript.descriptionText.text = description;

				if(promo.prefabType == PromoPrefabType.SINGLE){
					promoScript.button1Text.text = text.buttonA;
				}else if(promo.prefabType == PromoPrefabType.TWO){
					promoScript.buttonAText.text = text.buttonA;
					promoScript.buttonBText.text = text.buttonB;
				}
			}

			promoScript.intro();

		}else{
			Destroy(newObject);
		}
	}

	/// <summary>
	/// The first action given to ads.showAd forwards to callbackA with the popup's script, and the
	/// second to callbackB. Which ad outcome triggers which is up to the ads service.
	/// </summary>
	private void showAd(string adId, PromoObject promoScript, Action<PromoObject> callbackA = null, Action callbackB = null){
		Pipesession.instance.ads.showAd(adId,
			() => {
				if(callbackA != null){
					callbackA(promoScript);
				}
			},
			() => {
				if(callbackB != null){
					callbackB();
				}
			});
	}
}
