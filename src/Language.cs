/*
 * Holds every localized UI text as nested serializable classes edited in the inspector, one
 * Spelling per language. The instance property picks the Spelling at languageId and falls back to
 * the first one when the index is out of range. Awake fills the type-keyed lookup dictionaries of
 * the selected Spelling's roulette, promotions and prizes sections. The dictionaries of other
 * Spellings stay empty unless their own Awake methods run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Language : MonoBehaviour {
	/// <summary>
	/// Index into languages, read through the instance property.
	/// </summary>
	public int languageId = 0;
	[System.Serializable]
	public class Spelling {
		public string name = "Unknown";

		[System.Serializable]
		public class GameOver {

			[System.Serializable]
			public class VerticalKill {
				/// <summary>
				/// TextArea only gives a multi-line edit box in the inspector; it does not change
				/// the stored string.
				/// </summary>
				[TextArea] public string current;
				[TextArea] public string greenLandscape;
				[TextArea] public string desert;
			}

			[System.Serializable]
			public class PitHazard {
				[TextArea] public string current;
				[TextArea] public string greenLandscape;
				[TextArea] public string desert;
			}

			[TextArea] public string Default;
			[TextArea] public string energy;
			[TextArea] public string premature;
			[TextArea] public string needFullLives;
			[TextArea] public string lostLife;
			[TextArea] public string gainedLife;
			[TextArea] public string fullLives;
			public VerticalKill verticalKill;
			public PitHazard pitHazard;

		}

		[System.Serializable]
		public class GemsStore {
			[TextArea] public string storeTitle;
			[TextArea] public string storeDescription;
		}

		[System.Serializable]
		public class PowersStore {
			[TextArea] public string storeTitle;
			[TextArea] public string storeDescription;

			/// <summary>
			/// Header only draws a label above the next field in the inspector.
			/// </summary>
			[Header("Energy")]
			[TextArea] public string energyTitle;
			[TextArea] public string energyQuantity;
			[TextArea] public string energyTotalSecs;
			[TextArea] public string energyTotalMins;

			[Header("Magnet")]
			[TextArea] public string magnetTitle;
			[TextArea] public string magnetQuantity;
			[TextArea] public string magnetTotalSecs;
			[TextArea] public string magnetTotalMins;

			[Header("Multiplier")]
			[TextArea] public string multiplierTitle;
			[TextArea] public string multiplierQuantity;
			[TextArea] public string multiplierTotalSecs;
			[TextArea] public string multiplierTotalMins;

			[Header("Shield")]
			[TextArea] public string shieldTitle;
			[TextArea] public string shieldQuantity;
			[TextArea] public string shieldTotal;
		}

		[System.Serializable]
		public class Tutorial {
			[System.Serializable]
			public class Pack {
				[TextArea] public string title;
				[TextArea] public string description;
				[TextArea] public string button;
				/// <summary>
				/// Extra strings for a tutorial pack; the array may have any length, including
				/// zero.
				/// </summary>
				[TextArea] public string[] other;
			}

			[TextArea] public string controls;
			public Pack collectCandy;
			public Pack levelUp;
			public Pack chargeControls;
			public Pack energyRules;
		}

		[System.Serializable]
		public class Pause {
			[TextArea] public string restartDescription;
			[TextArea] public string yesButtonText;
			[TextArea] public string noButtonText;
		}

		[System.Serializable]
		public class Options {
			[TextArea] public string title;
			[TextArea] public string muteSound;
			[TextArea] public string muteMusic;
			[TextArea] public string toggleVibration;
			[TextArea] public string credits;
		}

		[System.Serializable]
		public class RoulettePrizes {
			[System.Serializable]
			public class RoulettePrizeSpelling {
				/// <summary>
				/// The lookup key; each type may appear only once in prizes, because Dictionary.Add
				/// throws on a duplicate.
				/// </summary>
				public PrizeManager.PrizeType type;
				[TextArea]  public string description;
			}
			[TextArea] public string title;
			[TextArea] public string description;
			public RoulettePrizeSpelling[] prizes;
			/// <summary>
			/// Filled by Awake; calling Awake a second time throws, because every key is already
			/// present.
			/// </summary>
			public Dictionary<PrizeManager.PrizeType, RoulettePrizeSpelling> prizeDic = new Dictionary<PrizeManager.PrizeType, RoulettePrizeSpelling>();
			/// <summary>
			/// Builds prizeDic from the prizes array, so a description is found by its type instead
			/// of by a scan.
			/// </summary>
			public void Awake() {
				foreach (var p in prizes) {
					prizeDic.Add (p.type, p);
				}
			}
		}

		[System.Serializable]
		public class Lives {
			[TextArea] public string description;
		}

		[System.Serializable]
		public class Promotions {
			[System.Serializable]
			public class Pack {
				public string name;
				/// <summary>
				/// Same rule as the roulette list: one pack per PromoType, or Awake throws.
				/// </summary>
				public PromotionsManager.PromoType type;
				[TextArea] public string title;
				[TextArea] public string description;
				[TextArea] public string buttonA;
				[TextArea] public string buttonB;
			}
			public Pack[] packs;
			public Dictionary<PromotionsManager.PromoType, Pack> packDic = new Dictionary<PromotionsManager.PromoType, Pack>();
			public void Awake() {
				foreach (var p in packs) {
					packDic.Add (p.type, p);
				}
			}
		}

		[System.Serializable]
		public class Prizes {
			[System.Serializable]
			public class Pack {
				public string name;
				/// <summary>
				/// One pack per PrizeType, for the same reason.
				/// </summary>
				public PrizeManager.PrizeType type;
				[TextArea] public string title;
				[TextArea] public string description;
				[TextArea] public string button;
			}
			public Pack[] packs;
			public Dictionary<PrizeManager.PrizeType, Pack> packDic = new Dictionary<PrizeManager.PrizeType, Pack>();
			public void Awake() {
				foreach (var p in packs) {
					packDic.Add (p.type, p);
				}
			}
		}

		[System.Serializable]
		public class Leveling {
			[TextArea] public string livesTitle;
			[TextArea] public string livesFullDescription;
			[TextArea] public string livesDescription;
			[TextArea] public string rankTitle;
			[TextArea] public string rankDescription;
			[TextArea] public string levelTitle;
			[TextArea] public string levelDescription;
			[TextArea] public string xpDescription;
			/// <summary>
			/// Rank names kept as a plain array; nothing here indexes into it.
			/// </summary>
			[TextArea] public string[] ranks;
		}

		[System.Serializable]
		public class GameOverlay {
			[TextArea] public string levelUp;
		}

		public GameOver gameOver;
		public GemsStore gemsStore;
		public PowersStore powersStore;
		public Tutorial tutorial;
		public Pause pause;
		public Options options;
		public RoulettePrizes roulette;
		public Lives lives;
		public Promotions promotions;
		public Prizes prizes;
		public Leveling leveling;
		public GameOverlay gameOverlay;
	}
	public Spelling[] languages;

	public Spelling instance {
		get {
			// An id of -1, or one past the end, returns languages[0]; an empty languages array
			// throws on either path.
			if (languageId >= 0 && languageId < languages.Length)
				return languages[languageId];
			return languages[0];
		}
	}
	void Awake() {
		// Only the Spelling selected at this moment is prepared; if languageId changes later, it
		// selects a Spelling whose dictionaries were not filled here.
		instance.roulette.Awake ();
		instance.promotions.Awake ();
		instance.prizes.Awake ();
	}
}
