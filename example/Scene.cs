// The scene: builds in code what the game's scene and its prefabs hold (the engine would load them from its
// files), in the plainest working form, with blank placeholder art and silent sounds. Built again on each load.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// Layer numbers: platforms go on 8 and the player's objects on 9, and the player's ground mask
	/// is built from `GroundLayer`.
	/// </summary>
	public const int GroundLayer = 8, PlayerLayer = 9;
	/// <summary>
	/// Shared by the sound list built below and by `Commands.click`, which plays this sound by name
	/// before every button handler.
	/// </summary>
	public const string ClickSound = "click";

	static Transform prefabs;       // the inactive holder of the prefabs
	/// <summary>
	/// The one blank sprite that most renderers and images share; `Build` makes it again on each
	/// load.
	/// </summary>
	static Sprite blank;
	/// <summary>
	/// Handed to the pipeline and copied for the yeti's eye material; it is made before anything
	/// that needs it.
	/// </summary>
	static Material spriteUtil;

	/// <summary>
	/// The order matters. Buttons are bound to module methods such as `p.gems.gemsStoreIntro` as
	/// method groups, and C# throws on a method group whose target is null, so `BuildUI` must
	/// follow the module setup. `BuildPlayer` sets the overlay's charge anchor, so it too needs the
	/// modules. `BuildLevel` anchors the eraser to the player, so it must follow `BuildPlayer`.
	/// </summary>
	public static void Build()
	{
		// Made first because nearly every helper below assigns it.
		blank = MakeSprite("blank");
		// The shader is looked up by name.
		spriteUtil = new Material(Shader.Find("Sprites/Util"));
		spriteUtil.name = "SpriteUtil";

		// The scene object first, so Pipeline.instance is set before anything reads it; the session next.
		GameObject sceneObject = new GameObject("Scene");
		Pipeline p = sceneObject.AddComponent<Pipeline>();
		p.spriteUtil = spriteUtil;
		p.spritesDefault = new Material(Shader.Find("Sprites/Default"));
		p.pixelsPerUnit = 64;
		p.textureBaseSize = 256;
		// The session is built before the prefab holder, camera and modules, right after the
		// pipeline exists.
		BuildSession();

		GameObject prefabHolder = new GameObject("Prefabs");
		// The holder is made inactive before any prefab is put under it, so no prefab wakes in
		// place.
		prefabHolder.SetActive(false);
		prefabs = prefabHolder.transform;

		// Camera.
		GameObject cameraObject = new GameObject("Camera");
		// The camera sits above the start area at y 9.5 and 10 units in front of the sprites'
		// plane; the player starts below it at y 8.
		cameraObject.transform.position = new Vector3(0, 9.5f, -10);
		p.gameCamera = cameraObject.AddComponent<Camera>();
		p.gameCamera.orthographicSize = 9;
		p.cameraManager = cameraObject.AddComponent<CameraManager>();
		p.audioListener = cameraObject.AddComponent<AudioListener>();

		// Modules, on objects that stay active; the input manager wakes before the player's attributes.
		Transform modules = sceneObject.transform;
		// Each module gets its own child of the scene object, created in this order; the one
		// language given is English.
		p.language = Module<Language>("Language", modules);
		p.language.languages = new[] { English() };
		p.inputManager = Module<InputManager>("InputManager", modules);
		// The mouse-and-keyboard scheme matches the named button that `hold` and `release` drive.
		p.inputManager.controlType = InputManager.ControlType.MouseKeyboard;
		p.uiManager = Module<UserInterfaceManager>("UserInterfaceManager", modules);
		// Sounds get their own object with its pools of sources rather than a bare module.
		p.soundManager = BuildSounds(modules);
		p.saveManager = Module<SaveManager>("SaveManager", modules);
		p.spriteRectUpdater = Module<SpriteRectUpdater>("SpriteRectUpdater", modules);
		p.splashScreen = Module<Splashscreen>("Splashscreen", modules);
		p.mainMenu = Module<MainMenu>("MainMenu", modules);
		p.gameOverlay = Module<GameOverlay>("GameOverlay", modules);
		p.gameOver = Module<GameOver>("GameOver", modules);
		p.pause = Module<Pause>("Pause", modules);
		p.leveling = Module<Leveling>("Leveling", modules);
		p.gems = Module<Gems>("Gems", modules);
		p.powers = Module<PowerUps>("PowerUps", modules);
		p.settings = Module<Settings>("Settings", modules);
		p.roulette = Module<Roulette>("Roulette", modules);
		p.prizeManager = Module<PrizeManager>("PrizeManager", modules);
		p.promotionsManager = Module<PromotionsManager>("PromotionsManager", modules);
		p.tutorialManager = Module<TutorialManager>("TutorialManager", modules);

		BuildPlayer(p);
		BuildUI(p);
		BuildLevel(p);
	}

	// ---------------------------------------------------------------- the session (kept across loads)

	static void BuildSession()
	{
		GameObject go = new GameObject("Session");
		Pipesession s = go.AddComponent<Pipesession>();
		// A fresh mixer with its four exposed levels at 0 dB, under the names that `status` reads
		// back.
		s.audioMixer = new AudioMixer();
		foreach (string level in new[] { "Master_Volume", "Music_Volume", "Effects_Volume", "UI_Volume" })
			s.audioMixer.SetFloat(level, 0);
		// Every session component sits on the one `Session` object, apart from the loading
		// screen's UI child.
		s.settings = go.AddComponent<SettingsManager>();
		s.career = go.AddComponent<Career>();
		s.inventory = go.AddComponent<Inventory>();
		s.inventory.items = InventoryItems();
		s.offerManager = go.AddComponent<OfferManager>();
		// Offers after a game over without a level-up: a forced ad every second one, the ad roulette every third.
		s.offerManager.ad_roulette = new OfferManager.OfferProperties { offerMin = 3, minTime = 86400 };
		s.offerManager.ad_force = new OfferManager.OfferProperties { offerMin = 2, minTime = 172800 };
		s.ads = go.AddComponent<Ads>();
		s.leaderboard = go.AddComponent<Leaderboard>();
		s.achievements = go.AddComponent<AchievementManager>();
		AchievementManager a = s.achievements;
		// Six achievements, each with the two ids that `Achievement` derives from one short id.
		a.reachedLevel10 = Achievement("level10");
		a.reachedLevel20 = Achievement("level20");
		a.rankSilver = Achievement("rankSilver");
		a.rankGold = Achievement("rankGold");
		a.rankMaster = Achievement("rankMaster");
		a.rankLegend = Achievement("rankLegend");
		s.inAppPurchases = go.AddComponent<InAppPurchases>();

		// Music: short songs, so the rotation (loops, fade-out, rest, next song) shows within a minute.
		s.music = go.AddComponent<Music>();
		// Music plays through its own source on the session object.
		s.music.audioSource = go.AddComponent<AudioSource>();
		s.music.songs = new[] {
			new Music.MusicProperties { track = Clip("song A", 6), maxVolume = 0.3f, maxLoops = 2, fadeOutTime = 3 },
			new Music.MusicProperties { track = Clip("song B", 5), maxVolume = 0.3f, maxLoops = 2, fadeOutTime = 3 },
		};
		// The rest between songs, as a range from 2 to 4.
		s.music.restTimeRange = new Vector2(2, 4);

		s.loadingScreen = go.AddComponent<LoadingScreen>();
		// The loading screen is a 1280×720 UI object under the session, inactive at start.
		// `Commands.screens` reports `loading` while it is active.
		GameObject screen = UI("LoadingScreenUI", go.transform, 1280, 720);
		screen.SetActive(false);
		s.loadingScreen.loadingscreenObject = screen;
		s.loadingScreen.backgroundImage = screen.AddComponent<RawImage>();
		// Intro and outro each last 0.4 s, on one animator that both states share.
		s.loadingScreen.loadingIntroAnimation = Anim(screen, "Intro", 0.4f);
		s.loadingScreen.loadingOutroAnimation = Anim(screen, "Outro", 0.4f);
		s.loadingScreen.soundFadeTime = 0.5f;
	}

	/// <summary>
	/// Both ids are a prefix plus the short id, so `level10` gives `gc.level10` and `gp.level10`.
	/// </summary>
	static AchievementManager.AchievementProperties Achievement(string id)
	{
		return new AchievementManager.AchievementProperties { gameCenterId = "gc." + id, googlePlayId = "gp." + id };
	}

	/// <summary>
	/// 22 items. Four are dates (the three timed power-ups and the time stat) and 18 are ints. The
	/// first ten pass `resets` as true; the twelve `Anal_` counters pass false. The short data
	/// names are passed through as given.
	/// </summary>
	static Inventory.SaveItem[] InventoryItems()
	{
		var date = Inventory.SaveItem.DataType.Date;
		var number = Inventory.SaveItem.DataType.Int;
		// Progress resets with the save; the analytics counters are a record and stay.
		return new[] {
			Item(Inventory.ItemName.ExtraEnergy, "xEn", date, true),
			Item(Inventory.ItemName.SuperMagnet, "sMg", date, true),
			Item(Inventory.ItemName.MultiplierBooster, "mBo", date, true),
			Item(Inventory.ItemName.ShieldProtection, "sPr", number, true),
			Item(Inventory.ItemName.Tut_Energy, "tEn", number, true),
			Item(Inventory.ItemName.Tut_LevelUp, "tLv", number, true),
			Item(Inventory.ItemName.Tut_ChargeControls, "tCh", number, true),
			Item(Inventory.ItemName.Stat_Candies, "sCa", number, true),
			Item(Inventory.ItemName.Stat_Time, "sTi", date, true),
			Item(Inventory.ItemName.Stat_Jumps, "sJu", number, true),
			Item(Inventory.ItemName.Anal_GemsPack1, "aG1", number, false),
			Item(Inventory.ItemName.Anal_GemsPack2, "aG2", number, false),
			Item(Inventory.ItemName.Anal_GemsPack3, "aG3", number, false),
			Item(Inventory.ItemName.Anal_GemsPack4, "aG4", number, false),
			Item(Inventory.ItemName.Anal_Pwr_Magnet, "aPM", number, false),
			Item(Inventory.ItemName.Anal_Pwr_Energy, "aPE", number, false),
			Item(Inventory.ItemName.Anal_Pwr_Multiplier, "aPX", number, false),
			Item(Inventory.ItemName.Anal_Pwr_Sheild, "aPS", number, false),
			Item(Inventory.ItemName.Anal_AdsWatched, "aAd", number, false),
			Item(Inventory.ItemName.Anal_RoulettPurchase, "aRo", number, false),
			Item(Inventory.ItemName.Anal_GamesPlayed, "aGP", number, false),
			Item(Inventory.ItemName.Anal_Purchases, "aPu", number, false),
		};
	}

	static Inventory.SaveItem Item(Inventory.ItemName name, string dataName, Inventory.SaveItem.DataType type, bool resets)
	{
		// The item's name is the enum's name, for example `ExtraEnergy`, and `dontReset` is the
		// negation of `resets`. `_string` starts as "" rather than null.
		return new Inventory.SaveItem { name = name.ToString(), itemName = name, dataName = dataName, type = type, _string = "", dontReset = !resets };
	}

	// ---------------------------------------------------------------- sounds

	static SoundManager BuildSounds(Transform parent)
	{
		GameObject go = new GameObject("SoundManager");
		go.transform.SetParent(parent, false);
		SoundManager m = go.AddComponent<SoundManager>();
		// Six sources for game effects and three for UI, all on this one object; `status` lists
		// whichever of them are playing.
		m.audioSources_soundEffects = new AudioSource[6];
		for (int i = 0; i < 6; i++) m.audioSources_soundEffects[i] = go.AddComponent<AudioSource>();
		m.audioSources_UI = new AudioSource[3];
		for (int i = 0; i < 3; i++) m.audioSources_UI[i] = go.AddComponent<AudioSource>();
		// Eleven sounds, each one silent clip of the given length. Four of them (award, promo,
		// ui_swoosh and click) take the UI mixer flag.
		m.soundProperties = new[] {
			Sound("land", 0.4f, false), Sound("hurt", 0.6f, false), Sound("jump", 0.4f, false),
			Sound("fall", 1.0f, false), Sound("gameOver", 1.5f, false), Sound("collectCandy", 0.3f, false),
			Sound("collectPoint", 0.3f, false), Sound("award", 1.0f, true), Sound("promo", 0.8f, true),
			Sound("ui_swoosh", 0.4f, true), Sound(ClickSound, 0.15f, true),
		};
		// All four mixer ceilings are 0 dB, the same level the session mixer starts at.
		m.maxMixerSoundEffectsVolume = 0;
		m.maxMixerMusicVolume = 0;
		m.maxMixerUIVolume = 0;
		m.maxMixerMasterVolume = 0;
		return m;
	}

	static SoundManager.SoundProperties Sound(string name, float seconds, bool ui)
	{
		// Each sound has one clip named after the sound and a pitch range of 0.95 to 1.05, the
		// pitch that `status` prints.
		return new SoundManager.SoundProperties { name = name, sounds = new[] { Clip(name, seconds) }, uiMixer = ui, pitchRange = new Vector2(0.95f, 1.05f) };
	}

	// ---------------------------------------------------------------- the player

	static void BuildPlayer(Pipeline p)
	{
		// The player starts at (0, 8) on the player layer, with a physics body and a circle
		// collider one unit across.
		GameObject go = new GameObject("Player");
		go.layer = PlayerLayer;
		go.transform.position = new Vector3(0, 8, 0);
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.mass = 2; // a full fling goes about 6 units high and 10 long
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = 0.5f;
		PlayerController pc = go.AddComponent<PlayerController>();
		Attributes attributes = go.AddComponent<Attributes>();
		p.player = pc;
		p.attributes = attributes;
		pc.attributes = attributes;
		pc.circleCollider = collider;
		// With ground on layer 8 the mask is `1 << 8` = 256, so only objects on the ground layer
		// count as ground.
		pc.grounding.groundMask = 1 << GroundLayer;
		// The smoke puff prefab plays a 0.3 s start animation.
		pc.grounding.smokePuffPrefab = Effect("SmokePuff", typeof(SmokePuff), 0.3f);

		// The magnet is a child of the player on the same layer, with a trigger circle of its own.
		GameObject magnetObject = new GameObject("Magnet");
		magnetObject.layer = PlayerLayer;
		magnetObject.transform.SetParent(go.transform, false);
		CircleCollider2D reach = magnetObject.AddComponent<CircleCollider2D>();
		reach.isTrigger = true;
		// The radius is read from the freshly added `Attributes` at this moment; a later change to
		// `magnetRadius` does not resize this collider unless other code does.
		reach.radius = attributes.magnetRadius;
		Magnet magnet = magnetObject.AddComponent<Magnet>();
		magnet.circleCollider = reach;
		magnet.plus2BonusPrefab = Effect("Plus2", typeof(PlusBonus), 0.5f);
		magnet.plus3BonusPrefab = Effect("Plus3", typeof(PlusBonus), 0.5f);
		magnet.pointsPrefab = Effect("Points", typeof(Points), 0.5f);
		pc.magnet = magnet;

		// A point 1.2 units above the player, handed to the overlay as its charge anchor.
		GameObject chargeAnchor = new GameObject("ChargeAnchor");
		chargeAnchor.transform.SetParent(go.transform, false);
		chargeAnchor.transform.localPosition = new Vector3(0, 1.2f, 0);
		p.gameOverlay.chargeAnchor = chargeAnchor.transform;

		// The world yeti (not the UI variant) is both the visible actor and the player's animation
		// module.
		YetiAnimation yeti = BuildYeti(go.transform, false);
		pc.yetiActor = yeti.gameObject;
		pc.animations.animModule = yeti;
	}

	// A prefab that plays one animation and goes (smoke puff, +2, +3, points).
	static GameObject Effect(string name, Type type, float length)
	{
		// Each effect prefab sits under the inactive holder with the blank sprite and a `Start`
		// state whose trigger is `start`.
		GameObject go = new GameObject(name);
		go.transform.SetParent(prefabs, false);
		go.AddComponent<SpriteRenderer>().sprite = blank;
		AnimHelper start = Anim(go, "Start", length);
		// The type picks the component. `SmokePuff` and `Points` are matched by name, and any
		// other type, `PlusBonus` among them, ends in the `PlusBonus` branch with a particle
		// system.
		if (type == typeof(SmokePuff)) go.AddComponent<SmokePuff>().startAnimation = start;
		else if (type == typeof(Points))
		{
			Points points = go.AddComponent<Points>();
			points.startAnimation = start;
			points.text = go.AddComponent<Text>();
		}
		else
		{
			PlusBonus bonus = go.AddComponent<PlusBonus>();
			bonus.startAnimation = start;
			bonus.particles = go.AddComponent<ParticleSystem>();
		}
		return go;
	}

	/// <summary>
	/// Parallel to `PartPositions` with 13 entries each; `Pose` relies on this index order (0–2
	/// body, 3–6 arms and hands, 7–12 legs).
	/// </summary>
	static readonly string[] Parts = {
		"stomach", "head", "eyes", "leftArm", "leftHand", "rightArm", "rightHand",
		"leftLeg", "leftShin", "leftFoot", "rightLeg", "rightShin", "rightFoot" };
	/// <summary>
	/// The local rest position of each part, in units from the stomach.
	/// </summary>
	static readonly Vector2[] PartPositions = {
		new Vector2(0, 0), new Vector2(0, 0.45f), new Vector2(0, 0.5f), new Vector2(-0.3f, 0.1f), new Vector2(-0.4f, -0.1f),
		new Vector2(0.3f, 0.1f), new Vector2(0.4f, -0.1f), new Vector2(-0.15f, -0.3f), new Vector2(-0.15f, -0.4f),
		new Vector2(-0.15f, -0.5f), new Vector2(0.15f, -0.3f), new Vector2(0.15f, -0.4f), new Vector2(0.15f, -0.5f) };

	// The yeti's parts (each with a sprite) and its pose groups; for the player, or the tutorial's figure (in UI).
	static YetiAnimation BuildYeti(Transform parent, bool ui)
	{
		// The UI variant takes a 100×100 rect so that it can sit inside the tutorial panel; the
		// world variant is a plain child.
		GameObject actor = ui ? UI("Yeti", parent, 100, 100) : Child("Yeti", parent);
		YetiAnimation yeti = actor.AddComponent<YetiAnimation>();
		Transform poses = Child("Poses", actor.transform).transform;
		// The visible group: parts directly under the actor, with sprites and no drop or angles.
		// The cached poses below live under `Poses` and have no sprites.
		yeti.yeti = Pose(actor.transform, null, 0, 0, 0, true);
		yeti.uprightCache = Pose(poses, "Upright", 0, 0, 0, false);
		// Crouching drops the upper body by 0.15 and turns the legs by 25°; gliding lifts by 0.05
		// with arms at 70°.
		yeti.crouchingCache = Pose(poses, "Crouching", -0.15f, 0, 25, false);
		yeti.glidingCache = Pose(poses, "Gliding", 0.05f, 70, -20, false);
		yeti.landingCache = Pose(poses, "Landing", -0.1f, 20, 15, false);
		yeti.prevTransformGroupCache = Pose(poses, "Previous", 0, 0, 0, false);
		// The eye material is a copy of the shared one. The eye renderer exists only because the
		// visible group was built with sprites.
		yeti.eyeMaterial = new Material(spriteUtil);
		yeti.eyeSprite = yeti.yeti.eyes.GetComponent<SpriteRenderer>();
		return yeti;
	}

	// One group of the 13 parts: dropped by drop, arms and legs turned by the given angles.
	static YetiAnimation.TransformGroup Pose(Transform parent, string name, float drop, float armAngle, float legAngle, bool sprites)
	{
		// With no name, the parts go straight under the parent, as the visible group does.
		Transform root = name == null ? parent : Child(name, parent).transform;
		Transform[] t = new Transform[Parts.Length];
		for (int i = 0; i < Parts.Length; i++)
		{
			GameObject part = Child(Parts[i], root);
			Vector2 at = PartPositions[i];
			// Parts 0–6 (stomach to right hand) take the full drop and parts 7–12 (legs) take
			// half. In the crouch the head moves to 0.45 − 0.15 = 0.3 and the left leg to −0.3 −
			// 0.075 = −0.375.
			part.transform.localPosition = new Vector3(at.x, at.y + (i < 7 ? drop : drop * 0.5f), 0);
			// Left arm and hand (3, 4) take the arm angle and the right ones (5, 6) its negative;
			// left leg parts (7–9) take the leg angle and the right ones (10–12) its negative; the
			// others stay at 0. Gliding thus sets the left arm to 70°, the right arm to −70°, the
			// left legs to −20° and the right legs to 20°.
			float angle = i >= 3 && i <= 6 ? (i < 5 ? armAngle : -armAngle) : i >= 7 ? (i < 10 ? legAngle : -legAngle) : 0;
			part.transform.localEulerAngles = new Vector3(0, 0, angle);
			if (sprites) part.AddComponent<SpriteRenderer>().sprite = blank;
			t[i] = part.transform;
		}
		return new YetiAnimation.TransformGroup {
			stomach = t[0], head = t[1], eyes = t[2], leftArm = t[3], leftHand = t[4], rightArm = t[5], rightHand = t[6],
			leftLeg = t[7], leftShin = t[8], leftFoot = t[9], rightLeg = t[10], rightShin = t[11], rightFoot = t[12] };
	}

	// ---------------------------------------------------------------- the level

	static void BuildLevel(Pipeline p)
	{
		GameObject go = new GameObject("EndlessMode");
		EndlessMode e = go.AddComponent<EndlessMode>();
		p.endlessMode = e;
		// The three layer objects are scene roots, not children of the mode's object.
		e.backgroundLayer = new GameObject("BackgroundLayer");
		e.platformsLayer = new GameObject("PlatformsLayer");
		e.entitiesLayer = new GameObject("EntitiesLayer");
		// Each later platform may rise at most this much above the last one: a full fling reaches about 6.
		e.maxNormalPlatformHeightDifference = 3;
		e.maxLiftPlatformHeightDifference = 3;
		e.maxCollapsingPlatformHeightDifference = 3;
		e.platformPostHeight = 3;
		// The first platform's height is drawn from 2 to 3.
		e.firstPlatformHeightRange = new Vector2(2, 3);

		// The candy prefab has a trigger circle of radius 0.4 and keeps its sprite on a child.
		GameObject goop = Prefab("Candy");
		CircleCollider2D goopCollider = goop.AddComponent<CircleCollider2D>();
		goopCollider.isTrigger = true;
		goopCollider.radius = 0.4f;
		Goop g = goop.AddComponent<Goop>();
		g.sprite = Child("Sprite", goop.transform).AddComponent<SpriteRenderer>();
		g.sprite.sprite = blank;
		g.heightRange = 0.2f;
		// Candy over gaps has a ticket of 80 and candy over platforms a ticket of 30, each with
		// the height and width ranges given.
		e.goopProperties = new EndlessMode.GoopProperties {
			goopPrefab = goop, gapTicket = Ticket(80), platformTicket = Ticket(30),
			gapHeightRange = new Vector2(4.3f, 5.3f), platformWidthRange = new Vector2(1, 3), platformHeightRange = new Vector2(1, 2.5f) };

		// One theme. Its bottom-of-screen sound is `fall` from the sound list, and the sprite
		// preload list is empty rather than null.
		e.themes = new[] { new EndlessMode.Theme {
			name = "Green landscape", backgroundPrefab = Background(),
			normalPlatformPrefab = PlatformPrefab("NormalPlatform", false),
			liftPlatformPrefab = PlatformPrefab("LiftPlatform", true),
			collapsiblePlatformPrefab = PlatformPrefab("CollapsiblePlatform", true),
			pitHazardPrefab = PitHazardPrefab(), sound_bottomScreen = "fall", preLoadSprites = new Sprite[0] } };

		// The first chunk is the easy start (normal platforms at level 1, where the level settings allow no others); the
		// last repeats. A platform and its gap add up to about one full fling, so a full fling from where the yeti lands
		// crosses the gap through its candy.
		e.progressionChunks = new[] {
			Chunk(6, 100, 20, 20, 25, new Vector2(6, 7), new Vector2(3, 4), new Vector2(2, 2.8f)),
			Chunk(8, 60, 25, 25, 30, new Vector2(5, 6.5f), new Vector2(3, 3.5f), new Vector2(1.5f, 3)),
			Chunk(10, 50, 30, 30, 45, new Vector2(5, 6.5f), new Vector2(3, 4), new Vector2(1.5f, 3)),
		};
		// Five level settings in rising order. Only the first spawns normal platforms alone; lifts
		// join at the second, collapsibles at the third and hazards at the fourth. The gap candy
		// ticket falls by 10 each step, from 100 to 60.
		e.levelChunkProperties = new[] {
			LevelChunk(2.5f, false, false, false, 100),
			LevelChunk(2.5f, true, false, false, 90),
			LevelChunk(3, true, true, false, 80),
			LevelChunk(3, true, true, true, 70),
			LevelChunk(3, true, true, true, 60),
		};

		GameObject eraser = new GameObject("Eraser");
		eraser.transform.position = new Vector3(-10000, 0, 0); // behind everything until it follows the player
		// The kinematic body lets the trigger box be moved without falling or being pushed.
		eraser.AddComponent<Rigidbody2D>().isKinematic = true;
		BoxCollider2D eraserBox = eraser.AddComponent<BoxCollider2D>();
		eraserBox.isTrigger = true;
		// 60 wide keeps its front edge behind the yeti even on the first physics step of a load, when the camera
		// has not yet measured the world and the eraser sits 31 units further forward.
		eraserBox.size = new Vector2(60, 400);
		// The eraser is anchored to the player's transform.
		eraser.AddComponent<Eraser>().anchor = p.player.transform;
	}

	/// <summary>
	/// A ticket only carries its chance value, such as 80 or 30 above.
	/// </summary>
	static RandomLottery.LotteryTicket Ticket(float chance) { return new RandomLottery.LotteryTicket { chance = chance }; }

	/// <summary>
	/// All three platform kinds share the width and gap ranges, and normal and collapsible
	/// platforms share the height range. Lifts use a fixed height from 1 to 2.5 and hazards fixed
	/// ranges. For the first chunk that means 6 platforms with widths 6–7, gaps 3–4 and heights
	/// 2–2.8.
	/// </summary>
	static EndlessMode.ChunkProperties Chunk(int count, float normal, float lift, float collapsible, float hazard, Vector2 width, Vector2 gap, Vector2 height)
	{
		return new EndlessMode.ChunkProperties {
			platformCount = count,
			normalPlatform = new EndlessMode.ChunkProperties.NormalPlatform {
				ticket = Ticket(normal), widthRange = width, heightRange = height, gapRange = gap },
			liftPlatform = new EndlessMode.ChunkProperties.LiftPlatform {
				ticket = Ticket(lift), widthRange = width, heightRange = new Vector2(1, 2.5f), gapRange = gap,
				trackHeightRange = new Vector2(1.5f, 3), speedRange = new Vector2(2, 3), stopTime = 1 },
			collapsiblePlatform = new EndlessMode.ChunkProperties.CollapsiblePlatform {
				ticket = Ticket(collapsible), widthRange = width, heightRange = height, gapRange = gap,
				speedRange = new Vector2(1, 1.5f), triggerTimeRange = new Vector2(1.5f, 2), triggerShake = new Shaker(), collapseShake = new Shaker() },
			pitHazard = new EndlessMode.ChunkProperties.PitHazard {
				ticket = Ticket(hazard), heightRange = new Vector2(3, 6), speedRange = new Vector2(12, 16), triggerTimeRange = new Vector2(0, 1) },
		};
	}

	/// <summary>
	/// One height difference is used for all three platform kinds; the spread is 8 in every level
	/// setting.
	/// </summary>
	static EndlessMode.LevelChunkProperties LevelChunk(float height, bool lifts, bool collapsibles, bool hazards, float gapCandy)
	{
		return new EndlessMode.LevelChunkProperties {
			normalplatformHeightDifference = height, liftplatformHeightDifference = height, collapsingplatformHeightDifference = height,
			spawnLiftPlatforms = lifts, spawnCollapsiblePlatforms = collapsibles, spawnPitHazards = hazards,
			goopGapTicket = Ticket(gapCandy), heightDifferenceMultiplierSpread = 8 };
	}

	/// <summary>
	/// Platforms go on the ground layer, so the player's ground mask matches them. Each prefab has
	/// an 8×5 box and four sprites named after it, such as `LiftPlatform top`.
	/// </summary>
	static GameObject PlatformPrefab(string name, bool sound)
	{
		GameObject go = Prefab(name);
		go.layer = GroundLayer;
		Platform platform = go.AddComponent<Platform>();
		platform.boxCollider = go.AddComponent<BoxCollider2D>();
		platform.boxCollider.size = new Vector2(8, 5);
		platform.centerSprite = MakeSprite(name + " centre");
		platform.sideSprite = MakeSprite(name + " side");
		platform.topSprite = MakeSprite(name + " top");
		platform.topEdgeSprite = MakeSprite(name + " edge");
		// A move sound of 1.5 s is added only when asked, which here means for lift and
		// collapsible platforms.
		if (sound) platform.moveAudioSource = Source(go, Clip(name + " move", 1.5f));
		return go;
	}

	/// <summary>
	/// A kinematic body with a trigger of radius 0.8. The hum, shoot-up and shoot-down sounds each
	/// get their own source with a silent clip.
	/// </summary>
	static GameObject PitHazardPrefab()
	{
		GameObject go = Prefab("PitHazard");
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.isTrigger = true;
		collider.radius = 0.8f;
		PitHazard h = go.AddComponent<PitHazard>();
		h.spriteObject = Child("Sprite", go.transform);
		h.spriteRenderer = h.spriteObject.AddComponent<SpriteRenderer>();
		h.spriteRenderer.sprite = blank;
		h.particles = go.AddComponent<ParticleSystem>();
		h.audioSource = Source(go, Clip("hazard hum", 2));
		h.shootUpAudioSource = Source(go, Clip("hazard up", 0.5f));
		h.shootDownAudioSource = Source(go, Clip("hazard down", 0.5f));
		return go;
	}

	// The theme's background: a sky and hills that scroll with the camera, and water circling its place.
	static GameObject Background()
	{
		// The sky moves at 0.1 of the camera and follows its y while stretching to the screen
		// height. The hills move at 0.5, keep to the bottom of the screen and also scroll by (1,
		// 0). The water sits 1 unit down and circles at radius 0.25, 0.2 turns a second, which is
		// one circle every 5 s.
		GameObject go = Prefab("Background");
		GameObject sky = Child("Sky", go.transform);
		Surface(sky, "sky");
		Parallax skyParallax = sky.AddComponent<Parallax>();
		skyParallax.cameraScalar = 0.1f;
		skyParallax.anchorToCameraY = true;
		skyParallax.stretchY_ToScreen = true;
		GameObject hills = Child("Hills", go.transform);
		Surface(hills, "hills");
		Parallax hillsParallax = hills.AddComponent<Parallax>();
		hillsParallax.cameraScalar = 0.5f;
		hillsParallax.anchorBottomScreen = true;
		hills.AddComponent<Scroll>().moveSpeed = new Vector2(1, 0);
		GameObject water = Child("Water", go.transform);
		water.transform.localPosition = new Vector3(0, -1, 0);
		water.AddComponent<SpriteRenderer>().sprite = blank;
		Water w = water.AddComponent<Water>();
		w.rotationRadius = 0.25f;
		w.rotationsPerSecond = 0.2f;
		return go;
	}

	static void Surface(GameObject go, string name)
	{
		// A mesh renderer with an unlit textured material over a blank 256 texture named after the
		// layer.
		Material material = new Material(Shader.Find("Unlit/Texture"));
		material.mainTexture = Texture(name, 256);
		go.AddComponent<MeshRenderer>().material = material;
	}

	// ---------------------------------------------------------------- the user interface

	static void BuildUI(Pipeline p)
	{
		UserInterfaceManager ui = p.uiManager;
		// The canvas is a root 1280×720 rect. Every screen below is a same-sized child of it and
		// starts inactive.
		GameObject canvas = UI("Canvas", null, 1280, 720);
		ui.gameCanvas = canvas.AddComponent<Canvas>();
		Transform c = canvas.transform;
		ui.gameWorldUI_Transform = UI("WorldUI", c, 1280, 720).transform;
		// Candy flights are copied from a prefab under the inactive holder.
		ui.goopUI_Prefab = CandyFlightPrefab();

		ui.splashScreenUI = Screen("SplashScreenUI", c);
		// The splash intro lasts 1 s, and its sounds fade over 1 s.
		p.splashScreen.splashScreenIntroAnimation = Anim(ui.splashScreenUI, "Intro", 1.0f);
		p.splashScreen.splashParticleSystem = ui.splashScreenUI.AddComponent<ParticleSystem>();
		p.splashScreen.soundFadeTime = 1;

		ui.mainMenuUI = Screen("MainMenuUI", c);
		p.mainMenu.introAnimation = Anim(ui.mainMenuUI, "Intro");
		p.mainMenu.outroAnimation = Anim(ui.mainMenuUI, "Outro");
		Transform menu = ui.mainMenuUI.transform;
		// The button names given here are the names that `click` and `buttons` use.
		Btn("play", menu, ui.playStartGame);
		Btn("options", menu, ui.optionsOpen);
		Btn("gemsStore", menu, p.gems.gemsStoreIntro);
		Btn("powerUps", menu, p.powers.powersStoreIntro);
		Btn("roulette", menu, p.roulette.promptOpenRoulette);
		// A lambda, unlike the method groups above, so `Pipesession.instance` is read at click
		// time rather than at build time.
		Btn("leaderboards", menu, () => Pipesession.instance.leaderboard.openLeaderboards());

		ui.gameOverlayUI = Screen("GameOverlayUI", c);
		BuildOverlay(p, ui.gameOverlayUI.transform);
		ui.gameOverUI = Screen("GameOverUI", c);
		BuildGameOver(p, ui.gameOverUI.transform);
		ui.pauseMenuUI = Screen("PauseMenuUI", c);
		ui.restartPopUpUI = Screen("RestartPopUpUI", c);
		// The pause menu and the restart pop-up are built together, since the pop-up's buttons and
		// texts belong to the pause module.
		BuildPause(p, ui.pauseMenuUI.transform, ui.restartPopUpUI.transform);
		ui.levelingBannerUI = Screen("LevelingBannerUI", c);
		BuildLeveling(p, ui.levelingBannerUI.transform);
		ui.gemsStoreUI = Screen("GemsStoreUI", c);
		ui.gemsBannerUI = Screen("GemsBannerUI", c);
		// The canvas is passed too, so the gem emitter can sit directly under it instead of under
		// an inactive screen.
		BuildGems(p, ui.gemsStoreUI.transform, ui.gemsBannerUI.transform, c);
		ui.powerUpsStoreUI = Screen("PowerUpsStoreUI", c);
		BuildPowerUps(p, ui.powerUpsStoreUI.transform);
		ui.settingsUI = Screen("SettingsUI", c);
		ui.creditsUI = Screen("CreditsUI", c);
		BuildSettings(p, ui.settingsUI.transform, ui.creditsUI.transform);
		ui.rouletteUI = Screen("RouletteUI", c);
		BuildRoulette(p, ui.rouletteUI.transform);

		// The prize and promo layers are plain UI children that stay active; their pop-ups are
		// copies of prefabs.
		BuildPrizes(p, UI("PrizeLayer", c, 1280, 720).transform);
		BuildPromotions(p, UI("PromoLayer", c, 1280, 720).transform, UI("PromoLayerTop", c, 1280, 720).transform);

		TutorialManager t = p.tutorialManager;
		// Three tutorials get inactive screens and are the ones `Commands.screens` lists. Candy
		// collection has no UI object, only empty animations and no extra texts.
		t.levelUp = Tutorial("TutorialLevelUpUI", c);
		t.chargeControls = Tutorial("TutorialChargeControlsUI", c);
		t.energyRules = Tutorial("TutorialEnergyRulesUI", c);
		t.collectCandy = new TutorialManager.TutorialProperties { a_intro = new AnimHelper(), a_outro = new AnimHelper(), otherText = new Text[0] };
		// The charge-controls tutorial shows the yeti figure charging and jumping.
		YetiAnimationTut figure = t.chargeControls.UI_Object.AddComponent<YetiAnimationTut>();
		// The UI yeti is built inside the tutorial's own screen, so it shows only when that screen
		// is open.
		figure.animModule = BuildYeti(t.chargeControls.UI_Object.transform, true);
		figure.cursorNormal = MakeSprite("cursor");
		figure.cursorPressing = MakeSprite("cursor pressed");
		figure.cursorIcon = Img("Cursor", t.chargeControls.UI_Object.transform);
	}

	static GameObject CandyFlightPrefab()
	{
		// A 40×40 image under the prefab holder; the flights aim at the candy counter made in
		// `BuildOverlay`.
		GameObject go = UI("CandyFlight", prefabs, 40, 40);
		GoopUI flight = go.AddComponent<GoopUI>();
		flight.image = go.AddComponent<Image>();
		flight.image.sprite = blank;
		return go;
	}

	static void BuildOverlay(Pipeline p, Transform o)
	{
		GameOverlay g = p.gameOverlay;
		// The overlay's intro and outro share one animator on the overlay screen, each with the
		// 0.3 s default.
		g.overlayIntroAnimation = Anim(o.gameObject, "Intro");
		g.overlayOutroAnimation = Anim(o.gameObject, "Outro");
		g.screenShakeAmplitudeRange = new Vector2(4, 8);
		g.screenShakeTime = 0.3f;
		g.screenShakeDelayTime = 0.05f;
		g.goalReachedAudioSource = Source(o.gameObject, Clip("goal reached", 1));

		// A 60×10 charge background with its fill bar as a child image.
		GameObject charge = UI("Charge", o, 60, 10);
		g.chargeImageBack = charge.AddComponent<Image>();
		g.chargeImageBar = Img("ChargeBar", charge.transform);

		GameObject score = UI("Score", o, 200, 50);
		g.scoreCanvasGroup = score.AddComponent<CanvasGroup>();
		g.scoreText = Txt("ScoreText", score.transform);
		g.scoreTextBing = Bing(g.scoreText);
		g.scoreSpriteSquishy = score.AddComponent<SpriteSquishy>();
		// Two rects for the score: a temporary layer alongside the score's own rect.
		g.scoreTempLayer = UI("ScoreTemp", o, 200, 50).GetComponent<RectTransform>();
		g.scoreNormalLayer = score.GetComponent<RectTransform>();
		g.scoreColorNormal = Color.white;
		g.scoreColorGoal = new Color(1, 0.85f, 0.2f, 1);
		g.scoreColorBingNormal = new Color(0.8f, 0.9f, 1, 1);
		g.scoreColorBingGoal = new Color(1, 1, 0.5f, 1);
		// The candy flights' target, a 40×40 rect set at local (−560, 300) within the overlay.
		p.uiManager.goopUI_Target = UI("CandyCounter", o, 40, 40).GetComponent<RectTransform>();
		p.uiManager.goopUI_Target.localPosition = new Vector3(-560, 300, 0);

		GameObject combo = UI("Combo", o, 300, 50);
		// The combo display starts inactive under the overlay.
		combo.SetActive(false);
		g.comboCanvasGroup = combo.AddComponent<CanvasGroup>();
		g.comboText = Txt("ComboText", combo.transform);
		g.comboTextBing = Bing(g.comboText);

		// The controls hint is not deactivated itself, so it shows as soon as the overlay does;
		// `Commands.screens` lists it with its text.
		g.controlTutorialText = Txt("ControlsHint", o);
		g.tutorialControlsIntroAnimation = Anim(g.controlTutorialText.gameObject, "Intro");
		g.tutorialControlsOutroAnimation = Anim(g.controlTutorialText.gameObject, "Outro");

		GameObject energy = UI("Energy", o, 300, 40);
		g.energyBannerCanvasGroup = energy.AddComponent<CanvasGroup>();
		g.leftFillSprite = MakeSprite("fill left");
		g.middleFillSprite = MakeSprite("fill middle");
		g.rightFillSprite = MakeSprite("fill right");
		g.middleEmptySprite = MakeSprite("empty middle");
		g.rightEmptySprite = MakeSprite("empty right");
		// Energy has a single-segment group that starts active, a three-segment group that starts
		// inactive and a separate parent for the fourth segment.
		g.segment1EnergyParentObject = UI("SingleSegment", energy.transform, 100, 40);
		g.fullSegment1Energy = Img("Segment1Energy", g.segment1EnergyParentObject.transform);
		g.segment1ParentObject = UI("Segments", energy.transform, 300, 40);
		g.segment1ParentObject.SetActive(false);
		g.fullSegment1 = Img("Segment1", g.segment1ParentObject.transform);
		g.fullSegment2 = Img("Segment2", g.segment1ParentObject.transform);
		g.fullSegment3 = Img("Segment3", g.segment1ParentObject.transform);
		GameObject empty3 = UI("Segment3Empty", g.segment1ParentObject.transform, 100, 40);
		g.emptySegment3 = empty3.AddComponent<SpriteRect>();
		g.emptySegment3.sprite = g.middleEmptySprite;
		g.segment4ParentObject = UI("Segment4Parent", energy.transform, 100, 40);
		g.fullSegment4 = Img("Segment4", g.segment4ParentObject.transform);

		GameObject powers = UI("PowerUps", o, 200, 50);
		g.powerUpsIntroAnimation = Anim(powers, "Intro");
		g.powerUpSlot1 = Img("Slot1", powers.transform);
		g.powerUpSlot2 = Img("Slot2", powers.transform);
		g.powerUpSlot3 = Img("Slot3", powers.transform);
		g.powerUpSlot4 = Img("Slot4", powers.transform);
		g.magnetSprite = MakeSprite("magnet");
		g.energySprite = MakeSprite("energy");
		g.multiplierSprite = MakeSprite("multiplier");
		g.shieldSprite = MakeSprite("shield");
		g.clearSprite = MakeSprite("clear");

		// The pause button is on the overlay, so it can be clicked only while the overlay is open.
		Btn("pause", o, p.uiManager.pauseGame);
	}

	static void BuildGameOver(Pipeline p, Transform o)
	{
		GameOver g = p.gameOver;
		// The game-over intro lasts 0.5 s.
		g.a_intro = Anim(o.gameObject, "Intro", 0.5f);
		g.scoreText = Txt("Score", o);
		g.bestScoreText = Txt("BestScore", o);
		g.bestScoreTextBing = Bing(g.bestScoreText);
		g.bestScoreSquishy = g.bestScoreText.gameObject.AddComponent<SpriteSquishy>();
		// The best-score squish starts disabled.
		g.bestScoreSquishy.enabled = false;
		GameObject shine = UI("BestScoreShine", o, 100, 40);
		g.bestScoreImageShine = shine.AddComponent<SpriteShine>();
		g.bestScoreImageShine.image = shine.AddComponent<Image>();
		g.descriptionText = Txt("Description", o);
		g.levelPointAudioSource = Source(o.gameObject, Clip("level point", 0.1f));
		// The three buttons call `skip` with 0, 1 and 2. The lambdas read `p.gameOver` when
		// clicked.
		Btn("retry", o, () => p.gameOver.skip(0));
		Btn("mainMenu", o, () => p.gameOver.skip(1));
		Btn("scores", o, () => p.gameOver.skip(2));
	}

	static void BuildPause(Pipeline p, Transform pauseMenu, Transform popUp)
	{
		Pause m = p.pause;
		m.pauseIntroAnimation = Anim(pauseMenu.gameObject, "Intro");
		m.pauseOutroAnimation = Anim(pauseMenu.gameObject, "Outro");
		// Resume, restart and menu call the UI manager; the pop-up's `yes` also returns to the
		// main menu, and `no` closes the pop-up.
		Btn("resume", pauseMenu, p.uiManager.unpauseGame);
		Btn("restart", pauseMenu, p.uiManager.restartGame);
		Btn("menu", pauseMenu, p.uiManager.restartToMainMenu);
		m.quitPopupIntroAnimation = Anim(popUp.gameObject, "Intro");
		m.quitPopupOutroAnimation = Anim(popUp.gameObject, "Outro");
		m.popUpDescriptionText = Txt("Description", popUp);
		// Each answer text is a child of its own button.
		m.popUpYesText = Txt("YesText", Btn("yes", popUp, p.uiManager.restartToMainMenu).transform);
		m.popUpNoText = Txt("NoText", Btn("no", popUp, p.pause.popUpOutro).transform);
	}

	static void BuildLeveling(Pipeline p, Transform banner)
	{
		Leveling l = p.leveling;
		// Five ranks whose minimum scores rise; two good runs in a row rank up, three poor ones rank down.
		int[] minScores = { 2, 6, 12, 20, 30 };
		l.ranks = new Leveling.Rank[minScores.Length];
		for (int i = 0; i < minScores.Length; i++)
			l.ranks[i] = new Leveling.Rank { iconSprite = MakeSprite("rank " + i), minScore = minScores[i] };
		l.rankUpMinStreak = 2;
		l.rankDownMinStreak = 3;
		// Level colours start at levels 1, 5 and 10.
		l.levelColors = new[] {
			new Leveling.LevelColor { minLevel = 1, textColor = Color.white, outlineColor = Color.white, shadowColor = Color.white },
			new Leveling.LevelColor { minLevel = 5, textColor = new Color(0.5f, 1, 0.5f, 1), outlineColor = Color.white, shadowColor = Color.white },
			new Leveling.LevelColor { minLevel = 10, textColor = new Color(1, 0.85f, 0.2f, 1), outlineColor = Color.white, shadowColor = Color.white },
		};
		l.a_b_intro = Anim(banner.gameObject, "Intro");
		l.a_b_outro = Anim(banner.gameObject, "Outro");
		l.b_xpText = Txt("Xp", banner);
		l.b_levelText = Txt("Level", banner);
		l.b_levelOutline = l.b_levelText.gameObject.AddComponent<Outline>();
		l.b_levelShadow = l.b_levelText.gameObject.AddComponent<Shadow>();
		l.b_levelTextBing = Bing(l.b_levelText);
		l.b_fillBarImage = Img("FillBar", banner);
		l.b_rankIconImage = Img("RankIcon", banner);
		// The rank icon's bing is pointed at the icon's own image.
		l.b_rankIconBing = l.b_rankIconImage.gameObject.AddComponent<ImageBing>();
		l.b_rankIconBing.image = l.b_rankIconImage;
	}

	static void BuildGems(Pipeline p, Transform store, Transform banner, Transform canvas)
	{
		Gems g = p.gems;
		g.storeIntroAnimation = Anim(store.gameObject, "Intro");
		g.storeOutroAnimation = Anim(store.gameObject, "Outro");
		g.titleText = Txt("Title", store);
		g.descriptionText = Txt("Description", store);
		g.particles = store.gameObject.AddComponent<ParticleSystem>();
		// Four packs of 50, 120, 300 and 800 gems, with buttons `pack1` to `pack4`.
		g.package1 = GemsPack(store, 1, 50, p.gems.purchaseGemsPackage1);
		g.package2 = GemsPack(store, 2, 120, p.gems.purchaseGemsPackage2);
		g.package3 = GemsPack(store, 3, 300, p.gems.purchaseGemsPackage3);
		g.package4 = GemsPack(store, 4, 800, p.gems.purchaseGemsPackage4);
		Btn("closeGems", store, p.gems.gemsStoreOutro);

		g.bannerIntroAnimation = Anim(banner.gameObject, "Intro");
		g.bannerOutroAnimation = Anim(banner.gameObject, "Outro");
		// A 0.25 s pulse. `Commands.screens` matches this state by name to report the banner as
		// pulsing.
		g.bannerPulseAnimation = Anim(banner.gameObject, "Pulse", 0.25f);
		g.gemsBalanceText = Txt("Balance", banner);
		g.gemsBalanceTextBing = Bing(g.gemsBalanceText);
		g.insufficientFundsAudioSource = Source(banner.gameObject, Clip("insufficient funds", 0.5f));
		// The counter inside the banner that the emitter's gems fly to.
		RectTransform counter = UI("GemCounter", banner, 40, 40).GetComponent<RectTransform>();

		// The emitter stays active, under the canvas; its gems fly to the banner's counter.
		GameObject emitter = UI("GemEmitter", canvas, 10, 10);
		g.gemEmitter = emitter.AddComponent<UI_Particles>();
		g.gemEmitter.target = counter;
		// The gem prefab sits under the inactive holder and shows the blank sprite.
		GameObject gem = UI("Gem", prefabs, 50, 50);
		GemsUI gemsUI = gem.AddComponent<GemsUI>();
		gemsUI.image = gem.AddComponent<Image>();
		gemsUI.image.sprite = blank;
		g.gemEmitter.gemPrefab = gem;
		g.gemEmitTime = 1;
	}

	static Gems.PackageProperties GemsPack(Transform store, int n, int quantity, UnityAction buy)
	{
		// Each pack has its own holder, so pack 3 is `Pack3`, holding the texts and the button
		// `pack3`.
		GameObject pack = UI("Pack" + n, store, 200, 100);
		return new Gems.PackageProperties {
			quantityValue = quantity, quantityText = Txt("Quantity", pack.transform), priceText = Txt("Price", pack.transform),
			button = Btn("pack" + n, pack.transform, buy) };
	}

	static void BuildPowerUps(Pipeline p, Transform store)
	{
		PowerUps s = p.powers;
		s.storeIntroAnimation = Anim(store.gameObject, "Intro");
		s.storeOutroAnimation = Anim(store.gameObject, "Outro");
		s.titleText = Txt("Title", store);
		s.descriptionText = Txt("Description", store);
		s.particles = store.gameObject.AddComponent<ParticleSystem>();
		// Magnet and energy give 5 for 10 gems, the multiplier 5 for 15 and the shield 1 for 8.
		// Their buttons are named `magnet`, `energy`, `multiplier` and `shield`.
		s.magnetPackage = PowerPack(store, "magnet", 5, 10, p.powers.purchaseMagnetPowerUp);
		s.energyPackage = PowerPack(store, "energy", 5, 10, p.powers.purchaseEnergyPowerUp);
		s.multiplierPackage = PowerPack(store, "multiplier", 5, 15, p.powers.purchaseMultiplierPowerUp);
		s.shieldPackage = PowerPack(store, "shield", 1, 8, p.powers.purchaseShieldPowerUp);
		Btn("closePowerUps", store, p.powers.powersStoreOutro);
	}

	static PowerUps.PackageProperties PowerPack(Transform store, string name, int quantity, int price, UnityAction buy)
	{
		// The button takes the plain name and sits under `<name>Package` together with its texts
		// and its purchase sound.
		Transform pack = UI(name + "Package", store, 200, 100).transform;
		Btn(name, pack, buy);
		return new PowerUps.PackageProperties {
			quantityValue = quantity, priceValue = price, titleText = Txt("Title", pack), quantityText = Txt("Quantity", pack),
			totalText = Txt("Total", pack), priceText = Txt("Price", pack), imageIcon = MakeSprite(name),
			audioSource = Source(pack.gameObject, Clip(name + " bought", 0.5f)) };
	}

	static void BuildSettings(Pipeline p, Transform panel, Transform credits)
	{
		Settings s = p.settings;
		s.a_intro = Anim(panel.gameObject, "Intro");
		s.a_outro = Anim(panel.gameObject, "Outro");
		s.titleText = Txt("Title", panel);
		s.muteSoundText = Txt("SoundText", panel);
		s.muteMusicText = Txt("MusicText", panel);
		s.toggleVibrationText = Txt("VibrationText", panel);
		s.onSprite = MakeSprite("on");
		s.offSprite = MakeSprite("off");
		// Each toggle's image is the `Image` that `Btn` put on the button, fetched back so its
		// sprite can be set.
		s.soundButtonImage = Btn("sound", panel, p.settings.toggleSound).GetComponent<Image>();
		s.musicButtonImage = Btn("music", panel, p.settings.toggleMusic).GetComponent<Image>();
		s.vibrationButtonImage = Btn("vibration", panel, p.settings.toggleVibration).GetComponent<Image>();
		Btn("credits", panel, p.settings.creditsIntro);
		Btn("follow", panel, p.settings.openFollowQuarevexTwitter);
		// `resetProgress` calls the save manager's reset directly.
		Btn("resetProgress", panel, p.saveManager.reset);
		Btn("closeOptions", panel, p.settings.outro);
		s.a_creditsIntro = Anim(credits.gameObject, "Intro");
		s.a_creditsOutro = Anim(credits.gameObject, "Outro");
		// The credits screen holds a scroll rect, the credits text and a back button.
		s.creditsScroller = credits.gameObject.AddComponent<ScrollRect>();
		s.creditsText = Txt("CreditsText", credits);
		Btn("creditsBack", credits, p.settings.creditsOutro);
	}

	static void BuildRoulette(Pipeline p, Transform panel)
	{
		Roulette r = p.roulette;
		r.a_intro = Anim(panel.gameObject, "Intro");
		r.a_outro = Anim(panel.gameObject, "Outro");
		r.titleText = Txt("Title", panel);
		r.descriptionText = Txt("Description", panel);
		r.containerRect = UI("Container", panel, 800, 220).GetComponent<RectTransform>();
		r.boxesLayer = UI("Boxes", r.containerRect, 800, 220).GetComponent<RectTransform>();
		r.winnerLayer = UI("Winner", r.containerRect, 800, 220).GetComponent<RectTransform>();
		// The ticker is 10×240, taller than the 220 container it sits in, with its own tick sound
		// of 0.05 s.
		r.tickerRectTransform = UI("Ticker", r.containerRect, 10, 240).GetComponent<RectTransform>();
		r.tickerImageBing = r.tickerRectTransform.gameObject.AddComponent<ImageBing>();
		r.tickerImageBing.image = r.tickerRectTransform.gameObject.AddComponent<Image>();
		r.tickerImageBing.audioSource = Source(r.tickerRectTransform.gameObject, Clip("tick", 0.05f));
		r.cursorObject = UI("Cursor", panel, 40, 40);
		// A spin costs 4 gems.
		r.gemsCost = 4;

		GameObject box = UI("RouletteBox", prefabs, 200, 200);
		box.GetComponent<RectTransform>().anchoredPosition = new Vector2(20, 0); // its x is the gap between boxes
		RouletteBox rb = box.AddComponent<RouletteBox>();
		rb.boxBackgroundImage = box.AddComponent<Image>();
		rb.iconImage = Img("Icon", box.transform);
		rb.descriptionText = Txt("Description", box.transform);
		r.rouletteBox = box;

		// Each power-up on the wheel has a ticket of 10; gems have 60 and an extra spin has 5.
		r.p_powers = new[] {
			WheelPrize("magnet", PrizeManager.PrizeType.PWR_MAGNET, 5, 10),
			WheelPrize("energy", PrizeManager.PrizeType.PWR_ENERGY, 5, 10),
			WheelPrize("multiplier", PrizeManager.PrizeType.PWR_MULTIPLIER, 5, 10),
			WheelPrize("shield", PrizeManager.PrizeType.PWR_SHIELD, 1, 10) };
		r.p_other = new[] {
			WheelPrize("gems", PrizeManager.PrizeType.GEMS, 20, 60),
			WheelPrize("spin", PrizeManager.PrizeType.ROULETTE, 1, 5) };
		Btn("spin", panel, p.roulette.startSpinDraw);
		Btn("closeRoulette", panel, p.roulette.outro);
	}

	static Roulette.PrizeProperties WheelPrize(string name, PrizeManager.PrizeType type, int value, float chance)
	{
		// A wheel prize is a ticket plus an ordinary prize description.
		return new Roulette.PrizeProperties { ticket = Ticket(chance), prizeProperties = Prize(name, type, value) };
	}

	static PrizeManager.PrizeProperties Prize(string name, PrizeManager.PrizeType type, int value)
	{
		// The icon sprite is named after the prize, and every prize here is white.
		return new PrizeManager.PrizeProperties { name = name, prizeType = type, prizeValue = value, iconSprite = MakeSprite(name), rarityColor = Color.white };
	}

	static void BuildPrizes(Pipeline p, Transform layer)
	{
		PrizeManager m = p.prizeManager;
		m.prizeUI_Layer = layer;
		// Two prizes: 10 gems and one shield charge.
		m.prizes = new[] { Prize("gems10", PrizeManager.PrizeType.GEMS, 10), Prize("shield1", PrizeManager.PrizeType.PWR_SHIELD, 1) };
		GameObject go = UI("PrizePopUp", prefabs, 600, 400);
		PrizeObject prize = go.AddComponent<PrizeObject>();
		prize.a_intro = Anim(go, "Intro");
		prize.a_outro = Anim(go, "Outro");
		prize.imageIcon = Img("Icon", go.transform);
		prize.particlesObject = UI("Particles", go.transform, 10, 10);
		prize.particles = prize.particlesObject.AddComponent<ParticleSystem>();
		prize.titleText = Txt("Title", go.transform);
		prize.descriptionText = Txt("Description", go.transform);
		// The `claim` button is bound to the prefab's own prize component, and its text is a child
		// of the button.
		prize.claimButton = Btn("claim", go.transform, prize.claim);
		prize.buttonText = Txt("ButtonText", prize.claimButton.transform);
		// The prize sound source starts with no clip.
		prize.prizeAudioSource = Source(go, null);
		m.prizeUI_Prefab = go;
	}

	static void BuildPromotions(Pipeline p, Transform normal, Transform top)
	{
		PromotionsManager m = p.promotionsManager;
		m.promoUI_LayerNormal = normal;
		m.promoUI_LayerOnTop = top;
		var single = PromotionsManager.PromoPrefabType.SINGLE;
		var two = PromotionsManager.PromoPrefabType.TWO;
		// Four promotions: rank-up and buying a spin use the one-button layout; the ad roulette
		// and buying again use two.
		m.promotions = new[] {
			Promo("rankUp", PromotionsManager.PromoType.RANKUP, single),
			Promo("ad_roulette", PromotionsManager.PromoType.AD_ROULETTE, two),
			Promo("rouletteBuy", PromotionsManager.PromoType.ROULETTE_BUY, single),
			Promo("rouletteBuyAgain", PromotionsManager.PromoType.ROULETTE_BUYAGAIN, two) };

		GameObject go = UI("PromoPopUp", prefabs, 600, 400);
		PromoObject promo = go.AddComponent<PromoObject>();
		promo.a_intro = Anim(go, "Intro");
		promo.a_outro = Anim(go, "Outro");
		promo.imageIcon = Img("Icon", go.transform);
		promo.titleText = Txt("Title", go.transform);
		promo.descriptionText = Txt("Description", go.transform);
		// One button ("ok", with "b" to close) or two ("a" and "b").
		promo.button1_Object = UI("Button1", go.transform, 300, 80);
		promo.button1Text = Txt("Text", Btn("ok", promo.button1_Object.transform, promo.activeButtonA).transform);
		// Both layouts have a button named `b`. Because `click` takes the last active match, the
		// active layout decides which one is pressed.
		Btn("b", promo.button1_Object.transform, promo.activeButtonB);
		promo.buttonA_Object = UI("ButtonA", go.transform, 300, 80);
		promo.buttonAText = Txt("Text", Btn("a", promo.buttonA_Object.transform, promo.activeButtonA).transform);
		promo.buttonB_Object = UI("ButtonB", go.transform, 300, 80);
		promo.buttonBText = Txt("Text", Btn("b", promo.buttonB_Object.transform, promo.activeButtonB).transform);
		// The promo sound source starts with no clip.
		promo.promoAudioSource = Source(go, null);
		m.promoUI_Prefab = go;
	}

	static PromotionsManager.PromotionProperties Promo(string name, PromotionsManager.PromoType type, PromotionsManager.PromoPrefabType prefab)
	{
		// Every promotion uses the normal layer and an icon sprite named after it.
		return new PromotionsManager.PromotionProperties { name = name, promoType = type, prefabType = prefab, iconSprite = MakeSprite(name), normalLayer = true };
	}

	static TutorialManager.TutorialProperties Tutorial(string name, Transform canvas)
	{
		// A tutorial may be requested from 0 to 1 times. Its screen starts inactive, and all three
		// tutorials share the button name `tutorialOk`.
		GameObject go = Screen(name, canvas);
		TutorialManager.TutorialProperties t = new TutorialManager.TutorialProperties {
			UI_Object = go, a_intro = Anim(go, "Intro"), a_outro = Anim(go, "Outro"), minRequests = 0, maxRequests = 1,
			titleText = Txt("Title", go.transform), descriptionText = Txt("Description", go.transform), otherText = new Text[0] };
		t.button = Btn("tutorialOk", go.transform, null); // TutorialManager binds it to the tutorial's outro
		t.buttonText = Txt("ButtonText", t.button.transform);
		return t;
	}

	// ---------------------------------------------------------------- texts

	static Language.Spelling English()
	{
		// The only spelling set. Its five rank names match the five ranks that `BuildLeveling`
		// makes, and the fall and hazard texts differ per theme.
		var s = new Language.Spelling { name = "English" };
		s.gameOver = new Language.Spelling.GameOver {
			Default = "Game over.", energy = "Out of energy: you need candy to jump.", premature = "Too soon!",
			needFullLives = "You need full lives.", lostLife = "You lost a life.", gainedLife = "You gained a life.", fullLives = "Lives are full.",
			verticalKill = new Language.Spelling.GameOver.VerticalKill { current = "You fell into the valley.", greenLandscape = "You fell into the valley.", desert = "You fell into the canyon." },
			pitHazard = new Language.Spelling.GameOver.PitHazard { current = "A spike ball got you.", greenLandscape = "A spike ball got you.", desert = "A cactus ball got you." } };
		s.gemsStore = new Language.Spelling.GemsStore { storeTitle = "Gems", storeDescription = "Get gems to spend on power-ups and spins." };
		s.powersStore = new Language.Spelling.PowersStore {
			storeTitle = "Power-ups", storeDescription = "Boost your runs.",
			energyTitle = "Extra energy", energyQuantity = "+{0} minutes", energyTotalSecs = "{0} s left", energyTotalMins = "{0} min left",
			magnetTitle = "Super magnet", magnetQuantity = "+{0} minutes", magnetTotalSecs = "{0} s left", magnetTotalMins = "{0} min left",
			multiplierTitle = "Multiplier", multiplierQuantity = "+{0} minutes", multiplierTotalSecs = "{0} s left", multiplierTotalMins = "{0} min left",
			shieldTitle = "Shield", shieldQuantity = "+{0} charge", shieldTotal = "{0} charges" };
		s.tutorial = new Language.Spelling.Tutorial {
			controls = "Hold to charge, release to jump.",
			collectCandy = Pack("Candy", "Collect candy in the air to refill energy."),
			levelUp = Pack("Level up!", "You collected enough candy to reach the next level."),
			chargeControls = Pack("How to jump", "Hold to charge a jump, let go to fling the yeti. Each jump costs one energy."),
			energyRules = Pack("Energy", "With no energy left you cannot jump: catch candy in the air to refill it.") };
		s.pause = new Language.Spelling.Pause { restartDescription = "Leave this run? Your candy will be lost.", yesButtonText = "Yes", noButtonText = "No" };
		s.options = new Language.Spelling.Options { title = "Options", muteSound = "Sound", muteMusic = "Music", toggleVibration = "Vibration", credits = "Made by the game's team." };
		s.roulette = new Language.Spelling.RoulettePrizes {
			title = "Prize wheel", description = "Spin to win a prize!",
			prizes = new[] {
				Wheel(PrizeManager.PrizeType.PWR_MAGNET, "{0} min magnet"), Wheel(PrizeManager.PrizeType.PWR_ENERGY, "{0} min energy"),
				Wheel(PrizeManager.PrizeType.PWR_MULTIPLIER, "{0} min multiplier"), Wheel(PrizeManager.PrizeType.PWR_SHIELD, "{0} shield"),
				Wheel(PrizeManager.PrizeType.GEMS, "{0} gems"), Wheel(PrizeManager.PrizeType.ROULETTE, "{0} more spin") } };
		s.lives = new Language.Spelling.Lives { description = "Lives" };
		s.promotions = new Language.Spelling.Promotions { packs = new[] {
			PromoText(PromotionsManager.PromoType.RANKUP, "Rank up!", "You are now {0}.", "Great", "Close"),
			PromoText(PromotionsManager.PromoType.AD_ROULETTE, "Free spin", "Watch an ad to spin the prize wheel.", "Watch", "No thanks"),
			PromoText(PromotionsManager.PromoType.ROULETTE_BUY, "Prize wheel", "Spin the wheel for {0} gems?", "Pay", "Close"),
			PromoText(PromotionsManager.PromoType.ROULETTE_BUYAGAIN, "Again?", "Spin again for {0} gems?", "Pay", "No thanks") } };
		s.prizes = new Language.Spelling.Prizes { packs = new[] {
			PrizeText(PrizeManager.PrizeType.PWR_MAGNET, "Super magnet", "{0} minutes of magnet."),
			PrizeText(PrizeManager.PrizeType.PWR_ENERGY, "Extra energy", "{0} minutes of three energy."),
			PrizeText(PrizeManager.PrizeType.PWR_MULTIPLIER, "Multiplier", "{0} minutes of double candy."),
			PrizeText(PrizeManager.PrizeType.PWR_SHIELD, "Shield", "{0} shield charge."),
			PrizeText(PrizeManager.PrizeType.GEMS, "Gems", "{0} gems."),
			PrizeText(PrizeManager.PrizeType.ROULETTE, "Spin", "{0} more spin of the wheel.") } };
		s.leveling = new Language.Spelling.Leveling {
			livesTitle = "Lives", livesFullDescription = "Lives are full", livesDescription = "Next life soon", rankTitle = "Rank",
			rankDescription = "Score well to rank up", levelTitle = "Level", levelDescription = "Collect candy to level up", xpDescription = "Candy",
			ranks = new[] { "Bronze", "Silver", "Gold", "Master", "Legend" } };
		s.gameOverlay = new Language.Spelling.GameOverlay { levelUp = "Level goal reached!" };
		return s;
	}

	static Language.Spelling.Tutorial.Pack Pack(string title, string description)
	{
		// Every tutorial pack has an `OK` button and no extra texts.
		return new Language.Spelling.Tutorial.Pack { title = title, description = description, button = "OK", other = new string[0] };
	}

	static Language.Spelling.RoulettePrizes.RoulettePrizeSpelling Wheel(PrizeManager.PrizeType type, string description)
	{
		return new Language.Spelling.RoulettePrizes.RoulettePrizeSpelling { type = type, description = description };
	}

	static Language.Spelling.Promotions.Pack PromoText(PromotionsManager.PromoType type, string title, string description, string a, string b)
	{
		// The pack's name is the type's name, so `RANKUP` gives `RANKUP`.
		return new Language.Spelling.Promotions.Pack { name = type.ToString(), type = type, title = title, description = description, buttonA = a, buttonB = b };
	}

	static Language.Spelling.Prizes.Pack PrizeText(PrizeManager.PrizeType type, string title, string description)
	{
		// Every prize pack's button reads `Claim`, and its name is the type's name.
		return new Language.Spelling.Prizes.Pack { name = type.ToString(), type = type, title = title, description = description, button = "Claim" };
	}

	// ---------------------------------------------------------------- small parts

	static T Module<T>(string name, Transform parent) where T : Component { return Child(name, parent).AddComponent<T>(); }

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		// With a null parent the object stays a root. Passing false to `SetParent` keeps the local
		// values instead of the world position.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// An active object under the inactive holder, so that its copies wake when instantiated.
	static GameObject Prefab(string name) { return Child(name, prefabs); }

	static GameObject UI(string name, Transform parent, float width, float height)
	{
		GameObject go = new GameObject(name);
		// The `RectTransform` and its size are set before parenting, so the object joins its
		// parent as a UI element of that size.
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// A UI parent object (screen, store, banner, pop-up, tutorial): inactive at start.
	static GameObject Screen(string name, Transform canvas)
	{
		GameObject go = UI(name, canvas, 1280, 720);
		// Deactivated right after creation, so the screen stays hidden until its module opens it.
		go.SetActive(false);
		return go;
	}

	static Text Txt(string name, Transform parent)
	{
		// Texts are 200×40, size 24 and white.
		Text t = UI(name, parent, 200, 40).AddComponent<Text>();
		t.fontSize = 24;
		t.color = Color.white;
		return t;
	}

	static Image Img(string name, Transform parent)
	{
		// Images are 50×50 with the blank sprite.
		Image i = UI(name, parent, 50, 50).AddComponent<Image>();
		i.sprite = blank;
		return i;
	}

	static Button Btn(string name, Transform parent, UnityAction onClick)
	{
		GameObject go = UI(name, parent, 160, 60);
		go.AddComponent<Image>().sprite = blank;
		Button b = go.AddComponent<Button>();
		// A null handler adds no listener; the tutorials bind their buttons elsewhere.
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	static TextBing Bing(Text text)
	{
		TextBing bing = text.gameObject.AddComponent<TextBing>();
		// The bing is put on the text's own object and pointed back at that text.
		bing.text = text;
		return bing;
	}

	// An AnimHelper on the object's animator, with its state (entered by its trigger, over after length seconds).
	static AnimHelper Anim(GameObject go, string state, float length = 0.3f)
	{
		// One animator per object is reused, so an intro and an outro on the same screen are
		// states of one animator.
		Animator animator = go.GetComponent<Animator>();
		if (animator == null) animator = go.AddComponent<Animator>();
		// The trigger is the state name with its first letter lowered, so `Intro` gives `intro`
		// and `Pulse` gives `pulse`. The state is registered under `Base Layer.`, the path
		// `Commands.screens` hashes.
		string trigger = char.ToLowerInvariant(state[0]) + state.Substring(1);
		animator.AddState("Base Layer." + state, trigger, length);
		return new AnimHelper { animator = animator, stateName = state, triggerName = trigger, endStateName = "" };
	}

	static AudioSource Source(GameObject go, AudioClip clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		// Sources never start on their own; the clip may be null, as with the prize and promo
		// pop-ups.
		source.playOnAwake = false;
		return source;
	}

	// A silent clip of the given length.
	static AudioClip Clip(string name, float seconds)
	{
		const int frequency = 8000;
		// Mono at 8000 Hz, with the length truncated to whole samples and at least one: 0.05 s
		// gives 400 samples, 0.1 s gives 800 and 0 gives 1. The last argument turns streaming off.
		return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * frequency)), 1, frequency, false);
	}

	static Texture2D Texture(string name, int size)
	{
		// An RGBA32 texture without mipmaps, named so that it can be told apart.
		Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
		texture.name = name;
		return texture;
	}

	// A small blank sprite, one unit wide.
	static Sprite MakeSprite(string name)
	{
		// Each sprite gets its own 16×16 texture named after it, with a centred pivot and 16
		// pixels per unit.
		Sprite sprite = Sprite.Create(Texture(name, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16);
		sprite.name = name;
		return sprite;
	}
}
