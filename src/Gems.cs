/*
 * Runs the gems balance banner and the gem store screen. The banner shows gemsDisplayBalance,
 * which gemEmit sets below career.gems when it opens the banner. OnGUI closes the banner once the
 * displayed value matches career.gems and the player is out of UI. While the store is open, OnGUI
 * fills package quantities and prices, enables buttons only when the in-app store is ready, and
 * steps particles by real time during a pause. Package purchases reach inAppPurchases only after
 * the store intro animation has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class Gems : MonoBehaviour
{
	[System.Serializable]
	public class PackageProperties
	{
		public int quantityValue;
		public Text quantityText;
		public Text priceText;
		public string priceValue = "$?.??";
		public Button button;
	}

	public Text titleText;
	public Text descriptionText;
	[Header("Banner")]
	public Text gemsBalanceText;
	public TextBing gemsBalanceTextBing;
	public AnimHelper bannerIntroAnimation;
	public AnimHelper bannerOutroAnimation;
	public AnimHelper bannerPulseAnimation;
	public UI_Particles gemEmitter;
	public float gemEmitTime = 2;
	public AudioSource insufficientFundsAudioSource;

	[Header("Store")]
	public ParticleSystem particles;
	public PackageProperties package1;
	public PackageProperties package2;
	public PackageProperties package3;
	public PackageProperties package4;
	public AnimHelper storeIntroAnimation;
	public AnimHelper storeOutroAnimation;

	private Career career;
	private GameObject storeObject;
	private GameObject bannerObject;
	private PowerUps powerUps;
	/// <summary>
	/// Set when the store intro finishes and cleared at outro start, so purchase buttons do nothing
	/// while the store animates.
	/// </summary>
	private bool readyForPurchase;
	[System.NonSerialized]
	public int gemsDisplayBalance;
	/// <summary>
	/// realtimeSinceStartup at the last store OnGUI, used to advance particles while time is scaled
	/// to zero.
	/// </summary>
	private double unscaledTimeTick;
	private Language.Spelling.GemsStore spelling;

	private void Awake ()
	{
		career = Pipesession.instance.career;
		powerUps = Pipeline.instance.powers;
		storeObject = Pipeline.instance.uiManager.gemsStoreUI;
		bannerObject = Pipeline.instance.uiManager.gemsBannerUI;
		storeIntroAnimation.Initialize(gameObject);
		storeOutroAnimation.Initialize(gameObject);
		bannerIntroAnimation.Initialize(gameObject);
		bannerOutroAnimation.Initialize(gameObject);
		bannerPulseAnimation.Initialize(gameObject);
		spelling = Pipeline.instance.language.instance.gemsStore;
	}

	private void OnGUI ()
	{
		if (bannerObject.activeInHierarchy) {
			titleText.text = spelling.storeTitle;
			descriptionText.text = spelling.storeDescription;
			gemsBalanceText.text = Mathf.Max(0, gemsDisplayBalance).ToString("n0");
			// The banner closes itself once the displayed balance catches up and no UI is open.
			if (gemsDisplayBalance == (int)career.gems.Value && !Pipeline.instance.inputManager.inUI) {
				gemsBannerOutro();
			}
		}
		if (storeObject.activeInHierarchy) {
			package1.quantityText.text = "+" + package1.quantityValue.ToString("n0");
			package2.quantityText.text = "+" + package2.quantityValue.ToString("n0");
			package3.quantityText.text = "+" + package3.quantityValue.ToString("n0");
			package4.quantityText.text = "+" + package4.quantityValue.ToString("n0");
			package1.priceText.text = package1.priceValue;
			package2.priceText.text = package2.priceValue;
			package3.priceText.text = package3.priceValue;
			package4.priceText.text = package4.priceValue;
			package1.button.interactable = Pipesession.instance.inAppPurchases.storeReady;
			package2.button.interactable = Pipesession.instance.inAppPurchases.storeReady;
			package3.button.interactable = Pipesession.instance.inAppPurchases.storeReady;
			package4.button.interactable = Pipesession.instance.inAppPurchases.storeReady;

			// With timeScale at zero the particles would freeze, so they are stepped by real
			// elapsed time without restarting. While time runs, the tick is still updated so a
			// later pause does not produce one large jump.
			if (Time.timeScale <= 0) {
				float deltaUnscaledTime = Time.realtimeSinceStartup - (float)unscaledTimeTick;
				unscaledTimeTick = Time.realtimeSinceStartup;
				particles.Simulate(deltaUnscaledTime, true, false);
			} else {
				unscaledTimeTick = Time.realtimeSinceStartup;
			}
			// Store particles stop emitting while the power-ups store is open and emitting its
			// own.
			particles.enableEmission = !(powerUps.storeObject.activeInHierarchy && powerUps.particles.enableEmission);
		}
	}

	public void gemEmit (int Amount)
	{
		if (Amount <= 0) {
			return;
		}
		// Opening the banner sets the display to career.gems and then subtracts Amount. With 150
		// gems and Amount 50, it shows 100. An already open banner keeps its current display.
		if (!bannerObject.activeInHierarchy) {
			gemsBannerIntro();
			gemsDisplayBalance -= Amount;
		}
		gemEmitter.emit(Amount, gemEmitTime);
	}

	public void gemsStoreIntro ()
	{
		if (storeObject.activeInHierarchy) {
			return;
		}
		storeObject.SetActive(true);
		// Resetting the tick keeps the first paused simulation step from covering the time the
		// store was closed.
		unscaledTimeTick = Time.realtimeSinceStartup;
		storeIntroAnimation.Trigger();
		storeIntroAnimation.FinishCallback(() => {
			readyForPurchase = true;
		});
		Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 1.1f, 0);
		Pipesession.instance.inAppPurchases.updatePrices();
	}

	public void gemsStoreOutro ()
	{
		if (!storeObject.activeInHierarchy) {
			return;
		}
		readyForPurchase = false;
		storeOutroAnimation.Trigger();
		storeOutroAnimation.FinishCallback(() => {
			storeObject.SetActive(false);
		});
		Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 0.7f, 0);
	}

	public void gemsBannerIntro ()
	{
		if (bannerObject.activeInHierarchy) {
			return;
		}
		bannerObject.SetActive(true);
		gemsDisplayBalance = (int)career.gems.Value;
		bannerIntroAnimation.Trigger();

		Analytics.CustomEvent("gemsStore", null);
	}

	public void gemsBannerOutro ()
	{
		// Does nothing while the displayed balance lags career.gems or an outro is already
		// playing.
		if (!bannerObject.activeInHierarchy || gemsDisplayBalance != (int)career.gems.Value || bannerOutroAnimation.IsPlaying()) {
			return;
		}
		bannerOutroAnimation.Trigger();
		bannerOutroAnimation.FinishCallback(() => {
			bannerObject.SetActive(false);
		});
	}

	public void gemsBannerPulse ()
	{
		if (!bannerObject.activeInHierarchy) {
			return;
		}
		// The warning sound restarts only when idle or past 60% of its clip, so rapid pulses do
		// not cut it off early.
		if (!insufficientFundsAudioSource.isPlaying || insufficientFundsAudioSource.time >= insufficientFundsAudioSource.clip.length * 0.6f) {
			insufficientFundsAudioSource.Play();
		}
		bannerPulseAnimation.Trigger();
	}

	public void purchaseGemsPackage1 ()
	{
		// Each package button buys its product ID only once the store intro has completed.
		if (!readyForPurchase) {
			return;
		}
		Pipesession.instance.inAppPurchases.BuyProductID("gemsPack1");
	}

	public void purchaseGemsPackage2 ()
	{
		if (!readyForPurchase) {
			return;
		}
		Pipesession.instance.inAppPurchases.BuyProductID("gemsPack2");
	}

	public void purchaseGemsPackage3 ()
	{
		if (!readyForPurchase) {
			return;
		}
		Pipesession.instance.inAppPurchases.BuyProductID("gemsPack3");
	}

	public void purchaseGemsPackage4 ()
	{
		if (!readyForPurchase) {
			return;
		}
		Pipesession.instance.inAppPurchases.BuyProductID("gemsPack4");
	}
}
