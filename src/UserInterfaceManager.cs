/*
 * Drives the scene's screen flow: which menus show, when gameplay runs, and how the scene reloads.
 * Awake caches modules from Pipeline.instance and starts in UI mode. The first Update picks the
 * entry path from the Pipesession flags that restartGame and restartToMainMenu set before
 * reloading. Steps chain through callbacks fired when an animation or prompt finishes.
 * inputManager.inUI stops gameplay timers here and in Attributes. LateUpdate keeps game time,
 * handles resolution changes, detects death, requests terrain chunks and fades effects volume
 * around pausing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserInterfaceManager : MonoBehaviour
{
	public Canvas gameCanvas;
	public RectTransform gameCanvasRect;
	public RectTransform goopUI_Target;
	public Transform gameWorldUI_Transform;
	public GameObject goopUI_Prefab;
	[Header("UI Parents")]
	public GameObject mainMenuUI;
	public GameObject splashScreenUI;
	public GameObject gameOverlayUI;
	public GameObject gameOverUI;
	public GameObject pauseMenuUI;
	public GameObject levelingBannerUI;
	public GameObject gemsStoreUI;
	public GameObject gemsBannerUI;
	public GameObject powerUpsStoreUI;
	public GameObject restartPopUpUI;
	public GameObject settingsUI;
	public GameObject rouletteUI;
	public GameObject creditsUI;
	
	Attributes attributes;
	InputManager inputManager;
	Splashscreen splashScreenModule;
	MainMenu mainMenuModule;
	GameOver gameOverModule;
	Leveling levelingModule;
	GameOverlay gameOverlayModule;
	Pause pauseModule;
	Gems gemsModule;
	Settings settingsModule;
	CameraManager cameraManager;
	bool isGameOver = false;
	bool firstUpdate = true;
	
	bool cacheScreenResolutionReady = false;
	Vector2 cacheScreenResolution;
	
	Camera gameCamera;
	EndlessMode endlessMode;

	public float generationProbeSize = 40;
	
	TutorialManager tutorialManager;

	public float minPixelsPerUnit = 50;
	public float orthoBaseSize = 850;

	[NonSerialized]
	public float uiPixelScale = 1;
	

	bool volumeIn = false;
	bool volumeOut = false;
	public float pauseFadeVolumeTime = 1f;
	float pauseVolumeFadeDelta = 0;

	private void Awake()
	{
		gameCanvasRect = gameCanvas.GetComponent<RectTransform>();
		
		attributes = Pipeline.instance.attributes;
		inputManager = Pipeline.instance.inputManager;
		splashScreenModule = Pipeline.instance.splashScreen;
		mainMenuModule = Pipeline.instance.mainMenu;
		gameOverModule = Pipeline.instance.gameOver;
		levelingModule = Pipeline.instance.leveling;
		gameOverlayModule = Pipeline.instance.gameOverlay;
		pauseModule = Pipeline.instance.pause;
		gemsModule = Pipeline.instance.gems;
		settingsModule = Pipeline.instance.settings;
		gameCamera = Pipeline.instance.gameCamera;
		endlessMode = Pipeline.instance.endlessMode;
		cameraManager = Pipeline.instance.cameraManager;
		tutorialManager = Pipeline.instance.tutorialManager;
		
		inputManager.inUI = true;
		
		
		Application.targetFrameRate = 60;
		
		// With vSync off, the 60 fps targetFrameRate set above takes effect.
		QualitySettings.vSyncCount = 0;
	}
	
	
	void OnGUI()
	{
		
	}
	
	void OnApplicationFocus(bool focusStatus)
	{
		if (!focusStatus && !inputManager.inUI)
		{
			pauseGame();
		}
	}
	
	void Update()
	{
		if (firstUpdate)
		{
			firstUpdate = false;
			if (Pipesession.instance.startUp)
			{
				// On a fresh start, time is frozen and the effects and UI mixer groups are muted
				// to -80 dB while the splash plays; its callback restores time, opens the main
				// menu and starts the music.
				Time.timeScale = 0;
				Pipesession.instance.audioMixer.SetFloat("Effects_Volume", -80);
				Pipesession.instance.audioMixer.SetFloat("UI_Volume", -80);
				splashScreenModule.splashScreenIntro(
					new Action(
						() =>
					{
						Pipesession.instance.startUp = false;
						Time.timeScale = 1;
						startMainMenu();
						Pipesession.instance.music.audioSource.Play();
						Pipesession.instance.music.auto = true;
					}
				)
				);
				// The save is loaded right away, while the splash is still playing.
				Pipeline.instance.saveManager.load();
				Pipeline.instance.cameraManager.zoomOut = false;
			}
			else if (Pipesession.instance.transitioned == Pipesession.Transitioned.Restart)
			{
				Time.timeScale = 0;
				// The flag is cleared once it is read, so it steers only this one reload.
				Pipesession.instance.transitioned = Pipesession.Transitioned.None;
				Pipesession.instance.loadingScreen.loadingOutro(new  
				Action(
					() =>
				{
					startGame();
				}
				)
				);
				Pipeline.instance.cameraManager.zoomOut = true;
			}
			else if (Pipesession.instance.transitioned == Pipesession.Transitioned.MainMenu)
			{
				Time.timeScale = 0;
				Pipesession.instance.transitioned = Pipesession.Transitioned.None;

				mainMenuUI.SetActive(true);
				
				Pipesession.instance.loadingScreen.loadingOutro(new  
				Action(
					() =>
				{
					startMainMenu();
				}
				)
				);
				Pipeline.instance.saveManager.load();
				Pipeline.instance.cameraManager.zoomOut = false;
			}
		}
	} 
	
	[NonSerialized]
	public TimeSpan gameTimeSpan = TimeSpan.Zero;

	[NonSerialized]
	public bool screenUpdated;

	[NonSerialized]
	public bool gameStarted;

	void LateUpdate()
	{
		if (!inputManager.inUI)
		{
			// Game time advances only outside UI mode, e.g. 0.5 s of play adds 5,000,000 ticks.
			gameTimeSpan += new TimeSpan((long)(TimeSpan.TicksPerSecond * Time.deltaTime));
		}
		
		 Vector2 newScreenResolution = new Vector2(gameCamera.pixelWidth, gameCamera.pixelHeight);
		 // A new size is acted on one frame after it is first seen. The first differing frame only
		 // arms cacheScreenResolutionReady. The next one caches the size, sets screenUpdated and
		 // calls cameraManager.Update and endlessMode.fixate. Because the cache starts at zero,
		 // this also runs on the second frame.
		 if (cacheScreenResolution != newScreenResolution)
		{
			screenUpdated = false;

			if (cacheScreenResolutionReady)
			{
				
				cacheScreenResolution = newScreenResolution;
				cacheScreenResolutionReady = false;
				
				screenUpdated = true;
				
				
				cameraManager.Update();
				endlessMode.fixate();
			}
			else
			{
				cacheScreenResolutionReady = true;	
			}
		}
		
		// isGameOver makes gameOver run once; after that this test is false and chunk generation
		// continues.
		if (attributes.dead && !isGameOver)
		{
			isGameOver = true;
			gameOver();
		}
		else
		{
			// A chunk is requested when the probe point passes the anchor, e.g. camera x 100 +
			// worldDimensions.x 20 + probe 40 = 160 > 150, and at most one chunk is requested per
			// frame.
			if (gameCamera.transform.position.x + cameraManager.worldDimensions.x + generationProbeSize
				> endlessMode.platformAnchor.x )
			{
				endlessMode.generateNextChunk();
			}
		}

		// Unscaled time is used because timeScale is 0 while paused; SmoothStep eases the effects
		// volume between -80 and 0 dB over pauseFadeVolumeTime.
		if (volumeIn)
		{
			pauseVolumeFadeDelta += Time.unscaledDeltaTime;
			Pipesession.instance.audioMixer.SetFloat("Effects_Volume",   Mathf.SmoothStep(-80
			, 0
			, pauseVolumeFadeDelta / pauseFadeVolumeTime));
			if (pauseVolumeFadeDelta >= pauseFadeVolumeTime)
			{
				volumeIn = false;
				pauseVolumeFadeDelta = 0;
			}
			
		}
		else if (volumeOut)
		{
			pauseVolumeFadeDelta += Time.unscaledDeltaTime;
			Pipesession.instance.audioMixer.SetFloat("Effects_Volume",   Mathf.SmoothStep(0
			, -80
			, pauseVolumeFadeDelta / pauseFadeVolumeTime));
			if (pauseVolumeFadeDelta >= pauseFadeVolumeTime)
			{
				volumeOut = false;
				pauseVolumeFadeDelta = 0;
			}
		}
		
	}
	
	public void playStartGame()
	{
		inputManager.inUI = true;
		// inUI is set before this check, so a pending prize or promotion blocks the start while
		// input stays in UI mode.
		if (Pipeline.instance.prizeManager.inUI || Pipeline.instance.promotionsManager.inUI)
		{
			return;
		}
		
		mainMenuModule.outro();
		// The game starts only after the menu outro animation reports that it has finished.
		mainMenuModule.outroAnimation.FinishCallback(
			new Action(
				() =>
			{
				startGame();
			}
			)
		);
		gemsModule.gemsBannerOutro();
		levelingModule.bannerOutro();
		
		Pipeline.instance.cameraManager.zoomOut = true;
	}

	public void gameOver()
	{
		inputManager.inUI = true;
		// After an energy death, the energy rules prompt is shown first, and the shake, overlay
		// outro and game over intro run from its callback.
		if (attributes.diedFromEnergy)
		{
			tutorialManager.energyRules.prompt(new Action(() =>
			{
				cameraManager.shake();
				gameOverlayModule.overlayOutro();
				gameOverModule.intro();
			}), true, true);
		}
		else
		{
			cameraManager.shake();
			gameOverlayModule.overlayOutro();
			gameOverModule.intro();
		}
		
	}

	public void restartGame()
	{
		// Progress is saved first; the Restart flag is then read by the reloaded scene's first
		// Update.
		Pipeline.instance.saveManager.save();
		
		Pipesession.instance.loadingScreen.loadingIntro(new Action(() =>
		{
			Pipesession.instance.transitioned = Pipesession.Transitioned.Restart;
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
			Time.timeScale = 1;
		}
		));
	}

	public void restartToMainMenu()
	{
		// Leaves at once from the game over screen, when the pause module allows it, or with no
		// candy. Otherwise it opens the confirmation popup unless that popup is already showing.
		if (gameOverUI.activeInHierarchy || pauseModule.allowRestartToMenu || attributes.candy <= 0)
		{
			Pipeline.instance.saveManager.save();
			Pipesession.instance.loadingScreen.loadingIntro(new Action(() =>
			{
				Pipesession.instance.transitioned = Pipesession.Transitioned.MainMenu;
				SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
				Time.timeScale = 1;
			}
			));
		}
		else
		{
			if (!restartPopUpUI.activeInHierarchy)
			{
				pauseModule.popUpIntro();
			}
		}
	}

	public void startGame()
	{
		Pipeline.instance.uiManager.gameStarted = true;
		inputManager.inUI = false;
		Time.timeScale = 1;
		// Attributes.Awake resets dead, goopCombo, energy and multiplier for the new run.
		attributes.Awake();//starts attributes counters

		tutorialManager.chargeControls.prompt(new Action(() =>
		{
			gameOverlayModule.overlayIntro();
			
		}), true, true);

	}
	
	public void startMainMenu()
	{
		Time.timeScale = 1;
		inputManager.inUI = true;
		mainMenuModule.intro();
		mainMenuModule.introAnimation.FinishCallback(new  Action(() =>
		{
			gemsModule.gemsBannerIntro();
			levelingModule.bannerIntro(false);
		}));
	}
	
	public void pauseGame()
	{
		if (gameOverUI.activeInHierarchy || inputManager.inUI)
		{
			return;
		}
		


		inputManager.inUI = true;

		pauseModule.pauseIntro();
		pauseModule.pauseIntroAnimation.FinishCallback(new  Action(() =>
		{
			gemsModule.gemsBannerIntro();
			levelingModule.bannerIntro(false);
		}));
		
		gameOverlayModule.overlayOutro();
		
		// Freezing scaled time also halts the shield timer in Attributes.
		Time.timeScale = 0;
		
		volumeIn = false;
		volumeOut = true;
		// Reversing a fade midway restarts it from the mirrored point, so the volume does not
		// jump. For example, 0.3 s into a 1 s fade-in becomes 0.7 s into the fade-out, and
		// SmoothStep gives the same level at both points.
		if (pauseVolumeFadeDelta > 0)
		{
			pauseVolumeFadeDelta = Mathf.Max(0, pauseFadeVolumeTime - pauseVolumeFadeDelta);
		}
	}
	
	public void unpauseGame()
	{
		pauseModule.pauseOutro();
		
		// Time and input resume only once the pause outro animation finishes.
		pauseModule.pauseOutroAnimation.FinishCallback(new  Action(() =>
		{
			Time.timeScale = 1;
			inputManager.inUI = false;

			gameOverlayModule.overlayIntro();
		}));
		
		gemsModule.gemsBannerOutro();
		levelingModule.bannerOutro();
		
		volumeIn = true;
		volumeOut = false;
		if (pauseVolumeFadeDelta > 0)
		{
			pauseVolumeFadeDelta = Mathf.Max(0, pauseFadeVolumeTime - pauseVolumeFadeDelta);
		}
	}
	
	public void optionsOpen()
	{
		settingsModule.intro();
		inputManager.inUI = true;
	}
}
