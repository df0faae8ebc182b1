/*
 * Runs the end-of-run screen. intro() folds the run's results into career, inventory and
 * achievements, saves, and plays the intro animation, whose callbacks start the level-bar fill.
 * While the game-over UI is active, Update() advances a chain of timed stages: the bar fills with
 * ticking sounds, a level-up shows, then the level-up tutorial, a rank change and finally
 * promo_ad(). Boolean flags gate each stage, and prompt or promotion callbacks set
 * levelUpPostDelayStart again to resume the chain. skip() forces the pending stages forward and
 * leaves the screen only once allowedToSkip is set and the rest delay has passed.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
	public AnimHelper a_intro;
	public Text scoreText;
	public Text bestScoreText;
	public Text descriptionText;
	public TextBing bestScoreTextBing;
	public SpriteSquishy bestScoreSquishy;
	public SpriteShine bestScoreImageShine;
	public AudioSource levelPointAudioSource;
	public float skipRestTime = 0.5f;
	public float levelbarFillTime = 1;
	public float levelUpPostDelayTime = 0.5f;
	public float levelPointSoundOffsetTime = 0.02f;
	public Vector2 levelPointPitchRange = new Vector2(0.7f, 2);
	public float gameOverSoundEffectsVolume = -3;
	public float gameOverSoundEffectsVolumeFadeTime = 3;
	/// <summary>
	/// Game-over UI root; while it is inactive, Update() and skip() do nothing, so every timer here
	/// freezes.
	/// </summary>
	GameObject o_ui;
	
	Leveling leveling;
	Attributes attributes;
	Career career;
	Inventory inventory;
	PromotionsManager promoManager;
	OfferManager offerManager;
	
	int c_xp;
	/// <summary>
	/// Rank before this run's change, clamped to an index into leveling.ranks; Update() compares it
	/// with the new rank to choose promotion or demotion.
	/// </summary>
	int c_rank;
	int c_level;
	float skipRestDelta = 0;
	bool updateLevelBanner = false;
	float levelbarFillDelta = 0;
	bool gameoverActivated = false;
	/// <summary>
	/// Candy needed for the level held when intro() ran; it is the divisor for every fill ratio in
	/// Update().
	/// </summary>
	int cache_reqCandy;
	int cache_level;
	/// <summary>
	/// Set only by promo_ad() outcomes or their ad and promotion callbacks; until then skip() never
	/// leaves the screen.
	/// </summary>
	bool allowedToSkip = false;
	float levelUpPostDelayDelta = 0;
	bool levelUpPostDelayStart = false;
	float levelPointSoundOffsetDelta;
	int prevPointValue = 0;
	/// <summary>
	/// Done is set when the tutorial prompt is requested; the other flag is set when its callback
	/// fires, which lets the rank stage proceed.
	/// </summary>
	bool promptedLevelUpTut = false;
	bool promptedLevelUpTutDone = false;
	bool offerOffered = false;
	bool rankDone = false;
	float gameOverSoundEffectsVolumeFadeDelta;
	bool gotHighScore;
	bool levelUpDone = false;
	[System.NonSerialized]
	public string gameOverDescription;
	
	void Awake()
	{
		o_ui = Pipeline.instance.uiManager.gameOverUI;
		leveling = Pipeline.instance.leveling;
		
		attributes = Pipeline.instance.attributes;
		career = Pipesession.instance.career;
		inventory = Pipesession.instance.inventory;
		promoManager = Pipeline.instance.promotionsManager;
		offerManager = Pipesession.instance.offerManager;
		
		a_intro.Initialize(gameObject);
	}
	
	void Update()
	{
		if (o_ui.activeInHierarchy)
		{
			skipRestDelta += Time.unscaledDeltaTime;
			if (updateLevelBanner && !levelUpDone)
			{
				levelbarFillDelta = Mathf.Min(levelbarFillTime, levelbarFillDelta + Time.unscaledDeltaTime);
				// Target fill is the candy fraction scaled to .973; 50 of 100 candy gives 0.4865,
				// and Lerp clamps anything above the requirement to .973.
				float x = Mathf.Lerp(0, .973f, (float)attributes.candy / cache_reqCandy);
				leveling.b_fillBarImage.fillAmount = Mathf.SmoothStep(.025f, x, levelbarFillDelta / levelbarFillTime);
				// The counter is capped at the requirement, so 150 candy against 100 counts up to
				// 100 only.
				int candyUI = (int)(Mathf.SmoothStep(0, Mathf.Min(cache_reqCandy, attributes.candy), levelbarFillDelta / levelbarFillTime));
				leveling.b_xpText.text = candyUI.ToString("n0") + " / " + cache_reqCandy.ToString("n0");
				levelPointSoundOffsetDelta += Time.unscaledDeltaTime;
				// A tick plays at most once per levelPointSoundOffsetTime, and only when the shown
				// count has risen since the last tick.
				if (levelPointSoundOffsetDelta >= levelPointSoundOffsetTime)
				{
					if (candyUI > prevPointValue)
					{
						prevPointValue = candyUI;
						levelPointSoundOffsetDelta = 0;
						// Pitch rises with elapsed fill weighted by the candy fraction; with range
						// 0.7–2, half the fill time and half the candy, t = 0.25 and pitch =
						// 1.025.
						levelPointAudioSource.pitch = Mathf.Lerp(levelPointPitchRange.x, levelPointPitchRange.y, (levelbarFillDelta * Mathf.Lerp(0, 1, (float)attributes.candy / (float)cache_reqCandy)) / levelbarFillTime);
						levelPointAudioSource.Play();
					}
				}
				// Once the fill completes, control passes to the post-delay stage; career.level
				// was already raised in intro(), so the banner shows the new level.
				if (levelbarFillDelta >= levelbarFillTime)
				{
					updateLevelBanner = false;
					levelUpPostDelayStart = true;
					if (attributes.candy >= cache_reqCandy)
					{
						leveling.b_levelText.text = ((int)career.level.Value).ToString("n0");
						leveling.syncLevel((int)career.level.Value);
						leveling.b_levelTextBing.setInitialColor(leveling.b_levelText.color);
						leveling.b_levelTextBing.bing(true, true);
						levelUpDone = true;
					}
				}
			}
			if (levelUpPostDelayStart)
			{
				levelUpPostDelayDelta += Time.unscaledDeltaTime;
				// The first branch runs once per level-up and pauses the chain until the tutorial
				// callback resets the delay and resumes it.
				if (levelUpPostDelayDelta >= levelUpPostDelayTime)
				{
					if (attributes.candy >= cache_reqCandy && !promptedLevelUpTutDone)
					{
						levelUpPostDelayStart = false;
						promptedLevelUpTutDone = true;
						Pipeline.instance.tutorialManager.levelUp.prompt(() =>
						{
							promptedLevelUpTut = true;
							levelUpPostDelayStart = true;
							levelUpPostDelayDelta = 0;
						}, true, true);
					}
					else if (!promptedLevelUpTutDone || (promptedLevelUpTutDone && promptedLevelUpTut))
					{
						// Reached with no level-up, or after the tutorial callback; a rank change
						// is handled once, guarded by rankDone.
						levelUpPostDelayStart = false;
						if (!rankDone && c_rank < (int)career.rank.Value)
						{
							rankDone = true;
							promoManager.promote("rankUp", (PromoObject promoScript) =>
							{
								leveling.syncRank((int)career.rank.Value);
								leveling.b_rankIconBing.bing(true, true);
								levelUpPostDelayStart = true;
								// A negative start doubles the wait; with 0.5 the delta counts
								// from -0.5 to 0.5, and the next pass, with rankDone set, reaches
								// promo_ad().
								levelUpPostDelayDelta = -levelUpPostDelayTime;
							}, null);
						}
						else if (!rankDone && c_rank > (int)career.rank.Value)
						{
							// A demotion skips the promotion screen and syncs the rank icon
							// directly.
							rankDone = true;
							leveling.syncRank((int)career.rank.Value);
							leveling.b_rankIconBing.bing(true, true);
							promo_ad();
						}
						else
						{
							promo_ad();
						}
					}
				}
			}
			// While the requirement is met, the shine swipe loops, restarting each time it reaches
			// its full time.
			if (attributes.candy >= cache_reqCandy)
			{
				leveling.b_fillBarShineSwipeDelta += Time.unscaledDeltaTime;
				leveling.b_fillBarShineMaterial.SetFloat(leveling.b_fillBarShineMaterialSwipeId, Mathf.SmoothStep(0, 1, leveling.b_fillBarShineSwipeDelta / leveling.b_fillBarShineSwipeTime));
				if (leveling.b_fillBarShineSwipeDelta >= leveling.b_fillBarShineSwipeTime)
				{
					leveling.b_fillBarShineSwipeDelta = 0;
				}
			}
			if (gameOverSoundEffectsVolumeFadeDelta < gameOverSoundEffectsVolumeFadeTime)
			{
				gameOverSoundEffectsVolumeFadeDelta += Time.unscaledDeltaTime;
				// Fades the mixer's effects volume from 0 to gameOverSoundEffectsVolume; the delta
				// only ever increases here, so the fade runs once.
				Pipesession.instance.audioMixer.SetFloat("Effects_Volume", Mathf.SmoothStep(0, gameOverSoundEffectsVolume, gameOverSoundEffectsVolumeFadeDelta / gameOverSoundEffectsVolumeFadeTime));
			}
		}
	}
	
	void promo_ad()
	{
		// Update() can reach here more than once, so this flag keeps the offer to a single run.
		if (offerOffered)
			return;
		offerOffered = true;
		bool promoRoulette = false;
		bool adIsReady = Advertisement.IsReady();
		// A level-up earns the roulette offer without asking the offer manager.
		if (attributes.candy >= cache_reqCandy)
		{
			promoRoulette = true;
		}
		else if (adIsReady && offerManager.offerGameOverGood(offerManager.ad_roulette, false))
		{
			promoRoulette = true;
		}
		else if (adIsReady && attributes.candy < cache_reqCandy && offerManager.offerGameOverGood(offerManager.ad_force, false))
		{
			// Both ad callbacks set allowedToSkip, so the screen can be left whether or not the
			// forced ad completes.
			if (Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Purchases)._int <= 0)
			{
				offerOffered = true;
				Pipesession.instance.ads.showAd(Pipesession.instance.ads.forceAdId, () =>
				{
					allowedToSkip = true;
					offerManager.ad_roulette.lastTime = System.DateTime.Now.Date;
					offerManager.ad_roulette.offerIterator = 5;
					Pipesession.instance.inventory.get(Inventory.ItemName.Anal_AdsWatched)._int++;
					Analytics.CustomEvent("ad", new System.Collections.Generic.Dictionary<string, object>(){
						{"opted", -1}, {"total", Pipesession.instance.inventory.get(Inventory.ItemName.Anal_AdsWatched)._int}
					});
				}, () =>
				{
					allowedToSkip = true;
				});
			}
			else
			{
				allowedToSkip = true;
			}
		}
		else
		{
			allowedToSkip = true;
		}
		// The roulette needs a ready ad; a level-up without one only unlocks skipping below.
		if (promoRoulette && adIsReady)
		{
			offerOffered = true;
			// Accepting starts the roulette, resets both offers to today with iterator 0 and logs
			// opted 1; declining logs opted 0.
			promoManager.promote("ad_roulette", (PromoObject promoScript) =>
			{
				Pipeline.instance.roulette.intro();
				allowedToSkip = true;
				offerManager.ad_force.lastTime = System.DateTime.Now.Date;
				offerManager.ad_force.offerIterator = 0;
				offerManager.ad_roulette.lastTime = System.DateTime.Now.Date;
				offerManager.ad_roulette.offerIterator = 0;
				Pipesession.instance.inventory.get(Inventory.ItemName.Anal_AdsWatched)._int++;
				Analytics.CustomEvent("ad", new System.Collections.Generic.Dictionary<string, object>(){
					{"opted", 1}, {"total", Pipesession.instance.inventory.get(Inventory.ItemName.Anal_AdsWatched)._int}
				});
			}, () =>
			{
				allowedToSkip = true;
				Analytics.CustomEvent("ad", new System.Collections.Generic.Dictionary<string, object>(){
					{"opted", 0}, {"total", Pipesession.instance.inventory.get(Inventory.ItemName.Anal_AdsWatched)._int}
				});
			});
		}
		else if (promoRoulette)
		{
			allowedToSkip = true;
		}
	}
	
	public void intro()
	{
		// The UI and requirement are refreshed on every call, but the rest runs only the first
		// time, guarded by gameoverActivated.
		o_ui.SetActive(true);
		cache_level = (int)career.level.Value;
		// The requirement is read before the level is raised below, so the bar shows progress
		// toward the level just played.
		cache_reqCandy = leveling.candyRequirement(cache_level);
		if (gameoverActivated)
		{
			return;
		}
		gameoverActivated = true;
		allowedToSkip = false;
		a_intro.Trigger();
		// After the intro animation the banner shows the old rank and level, and only when the
		// banner intro finishes does Update() begin filling.
		a_intro.FinishCallback(delegate
		{
			leveling.bannerIntro(true);
			leveling.syncRank(c_rank);
			leveling.syncLevel(c_level);
			leveling.b_levelText.text = cache_level.ToString("n0");
			leveling.b_xpText.text = "0 / " + cache_reqCandy.ToString("n0");
			leveling.b_fillBarShineMaterial.SetFloat("_ShineSwipe", 0);
			leveling.a_b_intro.FinishCallback(delegate
			{
				updateLevelBanner = true;
				if (attributes.candy <= 0)
				{
					// With no candy the fill starts at its end, so the next frame finishes the bar
					// at once.
					levelbarFillDelta = levelbarFillTime;
				}
			});
			if (gotHighScore)
			{
				bestScoreSquishy.enabled = true;
				bestScoreTextBing.bing(true, true);
			}
		});
		Pipeline.instance.soundManager.playSound("gameOver", 1, -4, 0);
		// Captured before the increment; the analytics "win" value compares against it.
		c_level = (int)career.level.Value;
		if (attributes.candy >= cache_reqCandy)
		{
			career.level.Value += 1;
		}
		Pipesession.instance.leaderboard.submitLevel((int)Pipesession.instance.career.level.Value, delegate (bool success)
		{
		});
		// Meeting the current rank's minimum extends a non-negative streak; missing it resets a
		// positive streak, or any streak when the previous rank's minimum was met, then counts
		// down. From -2, a run between the two minimums gives -1, so demotion needs consecutive
		// runs below both.
		c_rank = Mathf.Clamp((int)career.rank.Value, 0, leveling.maxRank - 1);
		if (attributes.candy >= leveling.ranks[c_rank].minScore)
		{
			if ((int)career.rankTargetStreak.Value < 0)
			{
				career.rankTargetStreak.Value = 0;
			}
			career.rankTargetStreak.Value += 1;
		}
		else
		{
			if ((int)career.rankTargetStreak.Value > 0 || attributes.candy >= leveling.ranks[Mathf.Max(0, c_rank - 1)].minScore)
			{
				career.rankTargetStreak.Value = 0;
			}
			career.rankTargetStreak.Value -= 1;
		}
		if (career.rankTargetStreak.Value >= leveling.rankUpMinStreak)
		{
			// Rank may reach maxRank here, while c_rank stays at most maxRank - 1 for indexing
			// ranks.
			career.rank.Value = Mathf.Min(career.rank.Value + 1, leveling.maxRank);
			career.rankTargetStreak.Value = 0;
		}
		else if (career.rankTargetStreak.Value < 0 && Mathf.Abs(career.rankTargetStreak.Value) >= leveling.rankDownMinStreak)
		{
			career.rank.Value = Mathf.Max(0, career.rank.Value - 1);
			career.rankTargetStreak.Value = 0;
		}
		// gotHighScore is read later, by the intro animation callback.
		if (attributes.candy > (int)career.highScore.Value)
		{
			career.highScore.Value = attributes.candy;
			gotHighScore = true;
		}
		Pipesession.instance.leaderboard.submitScore((int)Pipesession.instance.career.highScore.Value, delegate (bool success)
		{
		});
		// Run totals are added to lifetime stats, boost time used this run is deducted, and
		// shields used are maxShield minus shields, never negative.
		inventory.get(Inventory.ItemName.Stat_Candies)._int += attributes.candyCollected;
		inventory.get(Inventory.ItemName.Stat_Jumps)._int += attributes.stat_jumps;
		inventory.get(Inventory.ItemName.Stat_Time)._date += Pipeline.instance.uiManager.gameTimeSpan;
		inventory.get(Inventory.ItemName.SuperMagnet)._date -= attributes.magnetTimeSpan;
		inventory.get(Inventory.ItemName.ExtraEnergy)._date -= attributes.energyTimeSpan;
		inventory.get(Inventory.ItemName.MultiplierBooster)._date -= attributes.multiplierTimeSpan;
		inventory.get(Inventory.ItemName.ShieldProtection)._int -= Mathf.Max(0, attributes.maxShield - attributes.shields);
		// Spans are zeroed so a later deduction cannot subtract them again.
		attributes.magnetTimeSpan = new System.TimeSpan();
		attributes.energyTimeSpan = new System.TimeSpan();
		attributes.multiplierTimeSpan = new System.TimeSpan();
		Pipesession.instance.career.lastGameOverDate.Value = System.DateTime.Now.Date;
		Pipeline.instance.saveManager.save();
		scoreText.text = attributes.candy.ToString("n0");
		bestScoreText.text = "Best " + ((int)career.highScore.Value).ToString("n0");
		descriptionText.text = gameOverDescription;
		// Ranks 1 to 4 each unlock their own achievement; rank 0 unlocks none.
		if ((int)career.rank.Value > 0)
		{
			int rankID = (int)career.rank.Value;
			if (rankID == 1)
			{
				Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.rankSilver);
			}
			else if (rankID == 2)
			{
				Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.rankGold);
			}
			else if (rankID == 3)
			{
				Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.rankMaster);
			}
			else if (rankID == 4)
			{
				Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.rankLegend);
			}
		}
		if ((int)career.level.Value >= 10)
		{
			Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.reachedLevel10);
		}
		if ((int)career.level.Value >= 20)
		{
			Pipesession.instance.achievements.unlockAchievement(Pipesession.instance.achievements.reachedLevel20);
		}
		Pipesession.instance.inventory.get(Inventory.ItemName.Anal_GamesPlayed)._int++;
		// "win" is true only when this run raised the level.
		Analytics.CustomEvent("gameOver", new System.Collections.Generic.Dictionary<string, object>(){
			{"score", attributes.candy}, {"win", (int)career.level.Value > c_level}, {"level", c_level}, {"totalSec", Pipeline.instance.uiManager.gameTimeSpan.TotalSeconds}, {"games", Pipesession.instance.inventory.get(Inventory.ItemName.Anal_GamesPlayed)._int}
		});
		Pipeline.instance.saveManager.save();
		if (Pipesession.instance.settings.vibration.Value)
		{
			Handheld.Vibrate();
		}
	}
	
	public void skip(int Button)
	{
		if (!o_ui.activeInHierarchy)
		{
			return;
		}
		// Ending the intro early also sets the rest timer to full, so the press is not held back
		// by the rest delay.
		if (a_intro.IsPlaying())
		{
			skipRestDelta = skipRestTime;
			a_intro.End();
		}
		// While a prize or promotion UI is open, taps are ignored and the rest timer restarts.
		if (Pipeline.instance.prizeManager.inUI || Pipeline.instance.promotionsManager.inUI)
		{
			skipRestDelta = 0;
			return;
		}
		// Forces the fill and post-delay stages to their ends; the Update() call applies this in
		// the same call, which may reach promo_ad() and set allowedToSkip.
		updateLevelBanner = true;
		levelbarFillDelta = levelbarFillTime;
		levelUpPostDelayStart = true;
		levelUpPostDelayDelta = levelUpPostDelayTime;
		Update();
		if (skipRestDelta >= skipRestTime && allowedToSkip)
		{
			// Button 0 restarts, 1 returns to the main menu and 2 opens leaderboards; other values
			// do nothing.
			switch (Button)
			{
				case 0:
					Pipeline.instance.uiManager.restartGame();
					break;
				case 1:
					Pipeline.instance.uiManager.restartToMainMenu();
					break;
				case 2:
					Pipesession.instance.leaderboard.openLeaderboards();
					break;
			}
		}
	}
}
