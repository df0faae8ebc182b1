/*
 * Drives the in-game HUD: the score against the current level's candy requirement, an energy
 * banner that animates between values, power-up icons that blink near expiry, a charge bar that
 * follows a world anchor, a delayed controls hint and a brief overlay shake. Update runs the hint
 * countdown and the shake. OnGUI reads attributes and animates the energy fill and the blink
 * timer. LateUpdate applies the blink alpha and repositions the charge bar. overlayIntro caches
 * the candy requirement and primes the energy state, so it should run before the HUD is shown;
 * each scoreBing call recolours the score, shakes the overlay and plays a pitched sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverlay : MonoBehaviour
{
	/// <summary>
	/// Seconds of non-UI play before the controls hint appears. Awake starts the countdown at 75%
	/// of it, so with 10 the first hint shows after 2.5 s.
	/// </summary>
	public float controlsTutorialTime = 10;
	/// <summary>
	/// Window within which consecutive scoreBing calls raise the pitch by scorePitchIncrease
	/// instead of picking a new random pitch from scorePitchRange.
	/// </summary>
	public float scoreOffsetPitchIncreaseTime = 0.42f;
	public float scorePitchIncrease = 0.04f;
	public Vector2 scorePitchRange = new Vector2(1.0f, 1.03f);
	public AnimHelper overlayIntroAnimation;
	public AnimHelper overlayOutroAnimation;
	public AnimHelper tutorialControlsIntroAnimation;
	public AnimHelper tutorialControlsOutroAnimation;
	/// <summary>
	/// Random amplitude range, in canvas units, of the overlay offset that scoreBing sets;
	/// screenShakeDelayTime holds that offset before it eases back over screenShakeTime.
	/// </summary>
	public Vector2 screenShakeAmplitudeRange;
	public float screenShakeTime;
	public float screenShakeDelayTime;
	[Header("Charge Metre")]
	public Transform chargeAnchor;
	public Image chargeImageBack;
	public Image chargeImageBar;

	[Header("Score")]
	public CanvasGroup scoreCanvasGroup;
	public CanvasGroup comboCanvasGroup;
	public Text scoreText;
	public Text comboText;
	public Color scoreColorNormal;
	public Color scoreColorGoal;
	public Color scoreColorBingNormal;
	public Color scoreColorBingGoal;
	public SpriteSquishy scoreSpriteSquishy;
	public RectTransform scoreTempLayer;
	public RectTransform scoreNormalLayer;
	public AudioSource goalReachedAudioSource;
	public TextBing scoreTextBing;
	public TextBing comboTextBing;

	public Text controlTutorialText;

	[Header("Energy Banner")]
	public CanvasGroup energyBannerCanvasGroup;
	public Sprite leftFillSprite;
	public Sprite middleFillSprite;
	public Sprite rightFillSprite;
	public Sprite middleEmptySprite;
	public Sprite rightEmptySprite;
	public Image fullSegment1Energy;
	public Image fullSegment1;
	public Image fullSegment2;
	public Image fullSegment3;
	public SpriteRect emptySegment3;
	public Image fullSegment4;
	public GameObject segment1EnergyParentObject;
	public GameObject segment4ParentObject;
	public GameObject segment1ParentObject;
	/// <summary>
	/// Seconds for one energy segment to drain or fill; min/maxFillAmount are the fill amounts
	/// treated as empty and full.
	/// </summary>
	public float drainTime = 3;
	public float fillTime = 1;
	public float minFillAmount = 0.0120f;
	public float maxFillAmount = 1.0f;

	[Header("Power-Ups")]
	public float blinkTime = 1.85f;
	public Vector2 blinkAlphaRange = new Vector2(0.35f, 1.0f);
	public AnimHelper powerUpsIntroAnimation;
	public Image powerUpSlot1;
	public Image powerUpSlot2;
	public Image powerUpSlot3;
	public Image powerUpSlot4;
	public Sprite magnetSprite;
	public Sprite energySprite;
	public Sprite multiplierSprite;
	public Sprite shieldSprite;
	public Sprite clearSprite;
	[System.NonSerialized]
	public bool mouseOverPause;

	private GameObject overlayObject;
	private Attributes attributes;
	private InputManager inputManager;
	private UserInterfaceManager uiManager;
	[System.NonSerialized]
	public int prevCombo;
	/// <summary>
	/// Elapsed time of the running drain or fill animation; reaching drainTime or fillTime stops
	/// that animation.
	/// </summary>
	private float drainDelta;
	private float fillDelta;
	/// <summary>
	/// Last energy value drawn; overlayIntro sets it to -1 so the next OnGUI always sees a change.
	/// </summary>
	private int energy;
	/// <summary>
	/// Direction of the current segment animation: true while energy last rose.
	/// </summary>
	private bool filling;
	private Inventory inventory;
	private float blinkDelta;
	private bool blinkIn;
	/// <summary>
	/// Slot image holding each power-up icon after updatePowerUpLayout; null means that power-up
	/// has no slot and is skipped by the blink code.
	/// </summary>
	private Image magnetImageSlot;
	private Image energyImageSlot;
	private Image multiplierImageSlot;
	private Image shieldImageSlot;
	/// <summary>
	/// Candy needed for the current career level, cached by overlayIntro and used for the score
	/// text, colour and goal check.
	/// </summary>
	private int cacheLevelsRequirement;
	private float controlsTutorialDelta;
	private float screenShakeDelta;
	private Vector2 screenShakePos;
	private RectTransform overlayRect;
	private float screenShakeDelayDelta;
	private float scoreOffsetPitchIncreaseDelta;
	private float scorePitchCurrent;
	private bool goalReached;
	/// <summary>
	/// Frame of the last OnGUI call; -1 makes the first call count as a new frame.
	/// </summary>
	private int guiFrame = -1;

	private void Awake ()
	{
		overlayObject = Pipeline.instance.uiManager.gameOverlayUI;
		overlayRect = overlayObject.GetComponent<RectTransform>();
		attributes = Pipeline.instance.attributes;
		inputManager = Pipeline.instance.inputManager;
		uiManager = Pipeline.instance.uiManager;
		overlayIntroAnimation.Initialize(gameObject);
		overlayOutroAnimation.Initialize(gameObject);
		tutorialControlsIntroAnimation.Initialize(gameObject);
		tutorialControlsOutroAnimation.Initialize(gameObject);
		powerUpsIntroAnimation.Initialize(gameObject);
		controlTutorialText.gameObject.SetActive(false);
		inventory = Pipesession.instance.inventory;
		controlsTutorialDelta = controlsTutorialTime * 0.75f;
	}

	private void Update ()
	{
		// While the player is out of UI, the hint countdown and shake run; entering UI hides the
		// hint, and controlsTutorialOutro zeroes the countdown.
		if (!inputManager.inUI) {
			controlsTutorialDelta += Time.deltaTime;
			if (controlsTutorialDelta >= controlsTutorialTime) {
				// Called each frame past the threshold; controlsTutorialIntro returns early once
				// the hint is showing, so it triggers only once.
				controlsTutorialIntro();
			}
			if (screenShakeDelta > 0) {
				screenShakeDelayDelta += Time.deltaTime;
				// The overlay first holds the full shake offset for screenShakeDelayTime, then
				// eases to zero. With screenShakeTime 0.3 and 0.15 s left, the ratio is 0.5,
				// SmoothStep gives 0.5 and the offset is half of screenShakePos.
				if (screenShakeDelayDelta >= screenShakeDelayTime) {
					screenShakeDelta = Mathf.Max(0, screenShakeDelta - Time.deltaTime);
					overlayRect.anchoredPosition = new Vector2(
						Mathf.SmoothStep(0, screenShakePos.x, screenShakeDelta / screenShakeTime),
						Mathf.SmoothStep(0, screenShakePos.y, screenShakeDelta / screenShakeTime));
				} else {
					overlayRect.anchoredPosition = screenShakePos;
				}
			} else {
				overlayRect.anchoredPosition = Vector2.zero;
			}
		} else {
			controlsTutorialOutro();
		}

		// Counts down the pitch window that scoreBing checks.
		if (scoreOffsetPitchIncreaseDelta > 0) {
			scoreOffsetPitchIncreaseDelta = Mathf.Max(0, scoreOffsetPitchIncreaseDelta - Time.deltaTime);
		}
	}

	private void OnGUI ()
	{
		if (!overlayObject.activeInHierarchy) {
			return;
		}
		// OnGUI runs several times a frame (layout, repaint and input events), so the fill, drain
		// and blink timers advance on the first call of each frame only.
		float guiDeltaTime = Time.frameCount != guiFrame ? Time.deltaTime : 0;
		guiFrame = Time.frameCount;

		scoreText.text = attributes.candy.ToString("n0") + " / " + cacheLevelsRequirement.ToString("n0");

		// Above 1 max energy the banner switches to the segment1ParentObject layout and gives
		// segment 3 the right-end sprites; at 1 or less it shows segment1EnergyParentObject
		// instead. The activeInHierarchy checks make each switch run once per change.
		if (attributes.maxEnergy > 1 && !segment1ParentObject.activeInHierarchy) {
			segment1ParentObject.SetActive(true);
			emptySegment3.sprite = rightEmptySprite;
			fullSegment3.sprite = rightFillSprite;
			segment1EnergyParentObject.SetActive(false);
		} else if (attributes.maxEnergy <= 1 && segment1ParentObject.activeInHierarchy) {
			segment1ParentObject.SetActive(false);
			segment1EnergyParentObject.SetActive(true);
		}

		// On a change, a reversal of direction starts the new timer at the mirror of the old
		// progress, so the bar continues from where it stood. With drainTime 3, fillTime 1 and
		// drainDelta 1.5, fillDelta starts at (1 - 0.5) * 1 = 0.5. A change in the same direction
		// restarts both timers at zero.
		if (energy != attributes.energy) {
			bool wasFilling = filling;
			filling = energy < attributes.energy;
			energy = attributes.energy;
			if (!wasFilling && filling) {
				fillDelta = (1 - Mathf.Min(1, drainDelta / drainTime)) * fillTime;
				drainDelta = 0;
			} else if (wasFilling && !filling) {
				drainDelta = (1 - Mathf.Min(1, fillDelta / fillTime)) * drainTime;
				fillDelta = 0;
			} else {
				fillDelta = drainDelta = 0;
			}
		} else {
			// If the player is dead and energy delta didn't change, this gets frozen.
			// Reset it.
			if (attributes.dead) {
				if (filling && fillDelta >= fillTime) {
					fillDelta = drainDelta = 0;
					filling = false;
				}
				if (!filling && drainDelta >= drainTime) {
					fillDelta = drainDelta = 0;
					filling = true;
				}
			}

			// Filling animates the segment numbered by energy from min to max, with the segments
			// below full and those above at min. At energy 1 the value is mirrored into
			// fullSegment1Energy for the single-segment layout. Energy outside 1 to 4 leaves the
			// fill amounts as they were.
			if (filling && fillDelta < fillTime) {
				fillDelta += guiDeltaTime;
				float delta = Mathf.SmoothStep(0, 1, fillDelta / fillTime);
				if (energy == 1) {
					fullSegment1.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment2.fillAmount = minFillAmount;
					fullSegment3.fillAmount = minFillAmount;
					fullSegment4.fillAmount = minFillAmount;
					fullSegment1Energy.fillAmount = fullSegment1.fillAmount;
				} else if (energy == 2) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment3.fillAmount = minFillAmount;
					fullSegment4.fillAmount = minFillAmount;
				} else if (energy == 3) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = maxFillAmount;
					fullSegment3.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment4.fillAmount = minFillAmount;
				} else if (energy == 4) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = maxFillAmount;
					fullSegment3.fillAmount = maxFillAmount;
					fullSegment4.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
				}
			} else if (!filling && drainDelta < drainTime) {
				drainDelta += guiDeltaTime;
				float delta = Mathf.SmoothStep(1, 0, drainDelta / drainTime);
				if (energy == 0) {
					fullSegment1.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment2.fillAmount = minFillAmount;
					fullSegment3.fillAmount = minFillAmount;
					fullSegment4.fillAmount = minFillAmount;
					fullSegment1Energy.fillAmount = fullSegment1.fillAmount;
				} else if (energy == 1) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment3.fillAmount = minFillAmount;
					fullSegment4.fillAmount = minFillAmount;
				} else if (energy == 2) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = maxFillAmount;
					fullSegment3.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
					fullSegment4.fillAmount = minFillAmount;
				} else if (energy == 3) {
					fullSegment1.fillAmount = maxFillAmount;
					fullSegment2.fillAmount = maxFillAmount;
					fullSegment3.fillAmount = maxFillAmount;
					fullSegment4.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, delta);
				}
			}
		}

		// The blink timer flips direction every blinkTime. At each flip, the layout is rebuilt if
		// any shown power-up has ended, so an expired icon can stay up to blinkTime longer.
		blinkDelta += guiDeltaTime;
		if (blinkDelta >= blinkTime) {
			blinkIn = !blinkIn;
			blinkDelta = 0;
			if ((magnetImageSlot != null && !attributes.magnetBoost)
			    || (energyImageSlot != null && !attributes.energyBoost)
			    || (multiplierImageSlot != null && !attributes.multiplierBoost)
			    || (shieldImageSlot != null && !attributes.shieldBoost)
			) {
				updatePowerUpLayout();
			}
		}
	}

	private void LateUpdate ()
	{
		// Alpha eases from blinkAlphaRange.x to y while blinkIn is set and back down otherwise.
		// Because blinkDelta restarts at each flip, the ramps join without a jump.
		float alpha = blinkIn ? Mathf.SmoothStep(blinkAlphaRange.x, blinkAlphaRange.y, blinkDelta / blinkTime) : Mathf.SmoothStep(blinkAlphaRange.y, blinkAlphaRange.x, blinkDelta / blinkTime);
		if (magnetImageSlot != null) {
			// Timed power-ups blink once their remaining seconds reach the warning threshold, and
			// the shield blinks at one or fewer ShieldProtection items; otherwise alpha is forced
			// back to 1.
			if (attributes.magnetExpireSec <= attributes.secondsThresholdExpireWarning) {
				magnetImageSlot.color = new Color(magnetImageSlot.color.r, magnetImageSlot.color.g, magnetImageSlot.color.b, alpha);
			} else {
				magnetImageSlot.color = new Color(magnetImageSlot.color.r, magnetImageSlot.color.g, magnetImageSlot.color.b, 1);
			}
		}
		if (energyImageSlot != null) {
			if (attributes.energyExpireSec <= attributes.secondsThresholdExpireWarning) {
				energyImageSlot.color = new Color(energyImageSlot.color.r, energyImageSlot.color.g, energyImageSlot.color.b, alpha);
			} else {
				energyImageSlot.color = new Color(energyImageSlot.color.r, energyImageSlot.color.g, energyImageSlot.color.b, 1);
			}
		}
		if (multiplierImageSlot != null) {
			if (attributes.multiplierExpireSec <= attributes.secondsThresholdExpireWarning) {
				multiplierImageSlot.color = new Color(multiplierImageSlot.color.r, multiplierImageSlot.color.g, multiplierImageSlot.color.b, alpha);
			} else {
				multiplierImageSlot.color = new Color(multiplierImageSlot.color.r, multiplierImageSlot.color.g, multiplierImageSlot.color.b, 1);
			}
		}
		if (shieldImageSlot != null) {
			if (inventory.get(Inventory.ItemName.ShieldProtection)._int <= 1) {
				shieldImageSlot.color = new Color(shieldImageSlot.color.r, shieldImageSlot.color.g, shieldImageSlot.color.b, alpha);
			} else {
				shieldImageSlot.color = new Color(shieldImageSlot.color.r, shieldImageSlot.color.g, shieldImageSlot.color.b, 1);
			}
		}

		updateChargeMetre();
	}

	public void updateScoreColor ()
	{
		// Goal colours apply once candy reaches the cached requirement.
		if (attributes.candy >= cacheLevelsRequirement) {
			scoreText.color = scoreColorGoal;
			scoreTextBing.bingColor = scoreColorBingGoal;
		} else {
			scoreText.color = scoreColorNormal;
			scoreTextBing.bingColor = scoreColorBingNormal;
		}
	}

	public void overlayIntro ()
	{
		overlayObject.SetActive(true);
		// Attributes are refreshed before the direct OnGUI call so the first draw uses current
		// values. Setting both timers to their full length marks any old animation as finished.
		attributes.Update();
		fillDelta = fillTime;
		drainDelta = drainTime;
		energy = -1;
		OnGUI();
		overlayIntroAnimation.Trigger();
		updatePowerUpLayout();
		scoreSpriteSquishy.enabled = false;
		cacheLevelsRequirement = Pipeline.instance.leveling.candyRequirement((int)Pipesession.instance.career.level.Value);
	}

	public void overlayOutro ()
	{
		if (!overlayObject.activeInHierarchy) {
			return;
		}
		overlayOutroAnimation.Trigger();
		// The overlay is deactivated only after the outro animation completes.
		overlayOutroAnimation.FinishCallback(() => {
			overlayObject.SetActive(false);
		});
	}

	public void controlsTutorialIntro (bool shortTime = false)
	{
		if (!overlayObject.activeInHierarchy || controlTutorialText.gameObject.activeInHierarchy) {
			return;
		}
		// Being in UI restarts the countdown instead of showing the hint.
		if (inputManager.inUI) {
			controlsTutorialDelta = 0;
			return;
		}
		// A short-time request made before the countdown ends sets it to 75%, so Update shows the
		// hint a quarter of controlsTutorialTime later.
		if (shortTime && controlsTutorialDelta < controlsTutorialTime) {
			controlsTutorialDelta = controlsTutorialTime * 0.75f;
			return;
		}
		controlTutorialText.gameObject.SetActive(true);
		controlTutorialText.text = Pipeline.instance.language.instance.tutorial.controls;
		tutorialControlsIntroAnimation.Trigger();
	}

	public void controlsTutorialOutro ()
	{
		// The countdown is zeroed now and again when the outro finishes, so time spent animating
		// out does not count toward the next hint.
		controlsTutorialDelta = 0;
		if (!controlTutorialText.gameObject.activeInHierarchy) {
			return;
		}
		tutorialControlsOutroAnimation.Trigger();
		tutorialControlsOutroAnimation.FinishCallback(() => {
			controlTutorialText.gameObject.SetActive(false);
			controlsTutorialDelta = 0;
		});
	}

	/// <summary>
	/// Packs active power-ups into slots from the left in the fixed order magnet, energy,
	/// multiplier, shield. Slot n takes the first active power-up not yet placed. With energy and
	/// shield active, slot 1 gets energy, slot 2 gets shield, and slots 3 and 4 keep clearSprite.
	/// Colours are reset to white so leftover blink alpha is cleared.
	/// </summary>
	private void updatePowerUpLayout ()
	{
		bool hasEnergy = false;
		bool hasMultiplier = false;
		bool hasShield = false;
		magnetImageSlot = null;
		energyImageSlot = null;
		multiplierImageSlot = null;
		shieldImageSlot = null;

		powerUpSlot1.sprite = clearSprite;
		powerUpSlot2.sprite = clearSprite;
		powerUpSlot3.sprite = clearSprite;
		powerUpSlot4.sprite = clearSprite;
		powerUpSlot1.color = Color.white;
		powerUpSlot2.color = Color.white;
		powerUpSlot3.color = Color.white;
		powerUpSlot4.color = Color.white;
		
		if (attributes.magnetBoost) {
			powerUpSlot1.sprite = magnetSprite;
			magnetImageSlot = powerUpSlot1;
		} else if (attributes.energyBoost) {
			powerUpSlot1.sprite = energySprite;
			hasEnergy = true;
			energyImageSlot = powerUpSlot1;
		} else if (attributes.multiplierBoost) {
			powerUpSlot1.sprite = multiplierSprite;
			hasMultiplier = true;
			multiplierImageSlot = powerUpSlot1;
		} else if (attributes.shieldBoost) {
			powerUpSlot1.sprite = shieldSprite;
			hasShield = true;
			shieldImageSlot = powerUpSlot1;
		}
		if (attributes.energyBoost && !hasEnergy) {
			powerUpSlot2.sprite = energySprite;
			hasEnergy = true;
			energyImageSlot = powerUpSlot2;
		} else if (attributes.multiplierBoost && !hasMultiplier) {
			powerUpSlot2.sprite = multiplierSprite;
			hasMultiplier = true;
			multiplierImageSlot = powerUpSlot2;
		} else if (attributes.shieldBoost && !hasShield) {
			powerUpSlot2.sprite = shieldSprite;
			hasShield = true;
			shieldImageSlot = powerUpSlot2;
		}
		if (attributes.multiplierBoost && !hasMultiplier) {
			powerUpSlot3.sprite = multiplierSprite;
			hasMultiplier = true;
			multiplierImageSlot = powerUpSlot3;
		} else if (attributes.shieldBoost && !hasShield) {
			powerUpSlot3.sprite = shieldSprite;
			hasShield = true;
			shieldImageSlot = powerUpSlot3;
		}
		if (attributes.shieldBoost && !hasShield) {
			powerUpSlot4.sprite = shieldSprite;
			shieldImageSlot = powerUpSlot4;
		}

		powerUpsIntroAnimation.Trigger();
	}

	public void pauseButtonMouse (bool enter)
	{
		mouseOverPause = enter;
	}

	public void scoreBing ()
	{
		updateScoreColor();
		scoreTextBing.setup();
		scoreTextBing.bing(true, true);
		// Restarts the shake with a random direction and amplitude, and resets the hold delay.
		screenShakeDelta = screenShakeTime;
		screenShakePos = Util.angleToDirection(Random.Range(0f, 360f)) * Random.Range(screenShakeAmplitudeRange.x, screenShakeAmplitudeRange.y);
		screenShakeDelayDelta = 0;

		// Scores within the pitch window climb, e.g. 1.01, 1.05, 1.09 with an increase of 0.04; a
		// gap restarts at a random pitch.
		if (scoreOffsetPitchIncreaseDelta > 0) {
			scorePitchCurrent += scorePitchIncrease;
		} else {
			scorePitchCurrent = Random.Range(scorePitchRange.x, scorePitchRange.y);
		}
		scoreOffsetPitchIncreaseDelta = scoreOffsetPitchIncreaseTime;

		Pipeline.instance.soundManager.playSound("collectPoint", 0, scorePitchCurrent, 0);
		// goalReached is only ever set to true here, so the level-up text and sound play at most
		// once per component instance.
		if (attributes.candy >= cacheLevelsRequirement && !goalReached) {
			goalReached = true;
			comboCanvasGroup.gameObject.SetActive(true);
			goalReachedAudioSource.Play();
			comboText.text = Pipeline.instance.language.instance.gameOverlay.levelUp;
			comboTextBing.bing(true, true);
		}
	}

	private void updateChargeMetre ()
	{
		PlayerController player = Pipeline.instance.player;
		// Viewport coordinates (0 to 1) are scaled by the canvas rect size to place the back image
		// in canvas units.
		Vector3 screenPoin = Pipeline.instance.gameCamera.WorldToViewportPoint(chargeAnchor.position);
		Vector3 targetOffset = new Vector3(screenPoin.x * uiManager.gameCanvasRect.rect.width, screenPoin.y * uiManager.gameCanvasRect.rect.height, screenPoin.z);
		chargeImageBack.transform.localPosition = targetOffset;
		// Charge is normalised from initialForce to maxForce, then eased. With initial 2, max 10
		// and force 6, the raw value is 0.5 and SmoothStep keeps it at 0.5.
		chargeImageBar.fillAmount = (player.flingJump.force - player.flingJump.initialForce) / (player.flingJump.maxForce - player.flingJump.initialForce);
		chargeImageBar.fillAmount = Mathf.SmoothStep(0, 1, chargeImageBar.fillAmount);
	}
}
