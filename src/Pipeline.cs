/*
 * Holds inspector-assigned references to one scene's managers, UI screens, camera and sprite
 * materials, and publishes them through a static field so other code can reach them without
 * searching the scene.
 */
using UnityEngine;

/// <summary>
/// The scene's modules, reached through Pipeline.instance. The instance is set when the scene
/// object wakes and cleared when it is destroyed.
/// </summary>
public class Pipeline : MonoBehaviour
{
	public static Pipeline instance;

	public UserInterfaceManager uiManager;
	public PlayerController player;
	public Attributes attributes;
	public InputManager inputManager;
	public GameOverlay gameOverlay;
	public GameOver gameOver;
	public Leveling leveling;
	public Gems gems;
	public PowerUps powers;
	public Settings settings;
	public Pause pause;
	public MainMenu mainMenu;
	public Splashscreen splashScreen;
	public SoundManager soundManager;
	public SaveManager saveManager;
	public PrizeManager prizeManager;
	public PromotionsManager promotionsManager;
	public TutorialManager tutorialManager;
	public Roulette roulette;
	public Language language;
	public EndlessMode endlessMode;
	public CameraManager cameraManager;
	public Camera gameCamera;
	public AudioListener audioListener;
	public SpriteRectUpdater spriteRectUpdater;
	public Material spriteUtil;
	public Material spritesDefault;
	/// <summary>
	/// These initializers are only defaults; values saved on the scene object in the inspector
	/// replace them.
	/// </summary>
	public float pixelsPerUnit = 50;
	public float textureBaseSize = 1024;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// If a later Pipeline has since overwritten the field, destroying this older one must
		// leave that newer reference in place.
		if (instance == this)
		{
			instance = null;
		}
	}
}
