// The start: plays the engine's part. It registers and builds the scene, runs the stand-in's frames and takes the
// player's input as typed commands, one a line, printing what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Accepts only `--data DIR`. Any other argument, or `--data` as the last argument with no
	/// folder after it, prints the usage line and exits with code 2 before anything is built; for
	/// example `["--data"]` fails because `i + 1 &lt; 1` is false.
	/// </summary>
	public static int Main(string[] args)
	{
		string data = null;
		for (int i = 0; i < args.Length; i++)
		{
			// The pre-increment consumes the folder argument, so the loop does not see it again as
			// an option.
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else { Console.Error.WriteLine("usage: dotnet run --project example [-- --data DIR]"); return 2; }
		}
		// With no `--data`, the save folder is an `endless-jumper` folder under the user's local
		// application data. `SpecialFolderOption.Create` asks for that base folder to be created
		// if it is missing.
		if (data == null)
			data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "endless-jumper");
		// The folder exists before `Commands.Start` hands it to `Application.persistentDataPath`.
		// `CreateDirectory` does nothing if it is already there.
		Directory.CreateDirectory(data);
		Commands.Start(data);
		Console.WriteLine("data folder: " + data + "\ncommands: " + Commands.Usage);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) Commands.Run(line);
		// Printed only when the game itself quit, not when input simply ran out; both cases return
		// 0.
		if (Host.quit) Console.WriteLine("quit");
		return 0;
	}
}

// The commands, the status and the helpers that the tests reuse.
public static class Commands
{
	/// <summary>
	/// The named input that `hold` presses and `release` lets go, through `Host.SetButton`.
	/// </summary>
	public const string FlingButton = "Fling PC";
	public const string Usage = "wait S, hold, release, key escape|space, click NAME, hover on|off, focus on|off, buttons, status";
	/// <summary>
	/// The joined screen list last printed by `ReportScreens`. Starting from "" means the first
	/// report appears only once something is on screen; `Start` clears it again for a fresh world.
	/// </summary>
	static string lastScreens = "";

	// A fresh world with the save folder set, the scene registered and loaded.
	public static void Start(string dataFolder)
	{
		// The host is reset first and the save folder set next, so anything that reads
		// `persistentDataPath` while the scene loads already sees the chosen folder.
		Host.Reset();
		Application.persistentDataPath = dataFolder;
		Host.RegisterScene(Scene.Build);
		Host.LoadFirstScene();
		// Cleared so that the next command reports the screens of the new world even if they match
		// the old world's.
		lastScreens = "";
	}

	// Runs one command line, printing its answer and the screens that opened or closed.
	public static void Run(string line)
	{
		line = line.Trim();
		// Blank lines and `#` lines are dropped with no echo and no screen report, so scripts can
		// hold comments.
		if (line.Length == 0 || line.StartsWith("#")) return;
		Console.WriteLine("> " + line);
		// A null separator array splits on any whitespace, and `RemoveEmptyEntries` folds runs of
		// spaces. The trimmed line is not empty here, so `w[0]` exists; words after the second are
		// ignored.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// A missing argument becomes "", which each command that needs one rejects with its own
		// hint.
		string arg = w.Length > 1 ? w[1] : "";
		try
		{
			switch (w[0])
			{
				case "wait":
					float seconds;
					// Parsing uses the invariant culture, so `1.5` means one and a half whatever
					// the machine's locale. Negative values are rejected.
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) { Say("wait takes seconds, e.g. wait 1.5"); break; }
					wait(seconds);
					break;
				// `hold` sets the button and runs a single frame so the press is seen; the button
				// stays down until `release` runs.
				case "hold": Host.SetButton(FlingButton, true); Host.Frame(); break;
				case "release": Host.SetButton(FlingButton, false); Host.Frame(); break;
				// The key is down for exactly one frame. The key-up is set after that frame
				// without running another, so the game sees the release on the next frame that a
				// later command runs.
				case "key":
					KeyCode key;
					if (arg == "escape") key = KeyCode.Escape;
					else if (arg == "space") key = KeyCode.Space;
					else { Say("key takes escape or space"); break; }
					Host.SetKey(key, true);
					Host.Frame();
					Host.SetKey(key, false);
					break;
				// With a name given, `click` reports on its own when no such button is active.
				case "click": if (w.Length < 2) Say("click takes a button name (see `buttons`)"); else click(arg); break;
				case "hover":
					if (arg != "on" && arg != "off") { Say("hover takes on or off"); break; }
					// Calls the overlay's pause-button mouse handler directly with true for `on`
					// and false for `off`; no frame runs.
					Pipeline.instance.gameOverlay.pauseButtonMouse(arg == "on");
					break;
				case "focus":
					if (arg != "on" && arg != "off") { Say("focus takes on or off"); break; }
					// Passes the focus change to the host without running a frame.
					Host.SendFocus(arg == "on");
					break;
				case "buttons": Say("buttons: " + string.Join(" ", buttons())); break;
				case "status": foreach (string s in status()) Say(s); break;
				default: Say("unknown command: " + w[0] + "; commands: " + Usage); break;
			}
		}
		catch (Exception e)
		{
			// Any exception from a command is printed with its stack and the loop goes on; the
			// screen report below still runs.
			Say("exception: " + e);
		}
		// Runs after every command, unknown and failed ones included, so screens that a command
		// opened or closed are always shown.
		ReportScreens();
	}

	// Runs frames for that long (stops early when the game quits).
	public static void wait(float seconds)
	{
		// Treats a frame as 1/60 s: `wait 1.5` runs 90 frames, and `wait 0.005` rounds 0.3 down to
		// 0 frames and runs none.
		int frames = Mathf.RoundToInt(seconds * 60);
		// Quit is checked before each frame, so a quitting frame is the last one run.
		for (int i = 0; i < frames && !Host.quit; i++) Host.Frame();
	}

	// Clicks the active button of that name (the newest if several): the UI click sound plays, then its onClick.
	public static bool click(string name)
	{
		// The lookup returns null when no active, interactable button has that name.
		Button button = FindButton(name);
		if (button == null)
		{
			Say("no active button named " + name);
			return false;
		}
		// The click sound plays before the handler, as a UI click would. The method returns true
		// once the handler has run, whether or not it changed anything.
		Pipeline.instance.soundManager.UI_playSound(Scene.ClickSound);
		button.onClick.Invoke();
		return true;
	}

	/// <summary>
	/// Scans every object and keeps the last match in `Host.Objects` order, so when several buttons
	/// share a name (promo pop-ups have two named `b`) the later one is clicked.
	/// </summary>
	static Button FindButton(string name)
	{
		Button found = null;
		foreach (GameObject go in Host.Objects)
		{
			// Destroyed (null) entries, other names and objects that are inactive themselves or
			// through a parent are skipped.
			if (go == null || go.name != name || !go.activeInHierarchy) continue;
			Button b = go.GetComponent<Button>();
			// A button that is not interactable is never chosen, even if it comes last.
			if (b != null && b.interactable) found = b;
		}
		return found;
	}

	// The names of the active, interactable buttons.
	public static List<string> buttons()
	{
		List<string> names = new List<string>();
		foreach (GameObject go in Host.Objects)
		{
			if (go == null || !go.activeInHierarchy) continue;
			Button b = go.GetComponent<Button>();
			// Each name is listed once, in first-seen order, even when several active buttons
			// share it.
			if (b != null && b.interactable && !names.Contains(go.name)) names.Add(go.name);
		}
		return names;
	}

	// What is on screen: UI parents, tutorials, prize and promo pop-ups (with their titles) and the loading screen.
	public static List<string> screens()
	{
		List<string> on = new List<string>();
		Pipeline p = Pipeline.instance;
		// Before the scene has loaded there is no pipeline and the list is empty.
		if (p == null) return on;
		UserInterfaceManager ui = p.uiManager;
		// Label and object pairs in a fixed order, which is the order in which open screens are
		// reported.
		var parents = new[] {
			("splash", ui.splashScreenUI), ("mainMenu", ui.mainMenuUI), ("gameOverlay", ui.gameOverlayUI), ("gameOver", ui.gameOverUI),
			("pause", ui.pauseMenuUI), ("restartPopUp", ui.restartPopUpUI), ("levelingBanner", ui.levelingBannerUI),
			("gemsStore", ui.gemsStoreUI), ("gemsBanner", ui.gemsBannerUI), ("powerUpsStore", ui.powerUpsStoreUI),
			("settings", ui.settingsUI), ("credits", ui.creditsUI), ("roulette", ui.rouletteUI),
			("tutorial levelUp", p.tutorialManager.levelUp.UI_Object), ("tutorial chargeControls", p.tutorialManager.chargeControls.UI_Object),
			("tutorial energyRules", p.tutorialManager.energyRules.UI_Object) };
		// Null objects and inactive ones, including those under an inactive parent, are left out.
		foreach (var (label, go) in parents)
			if (go != null && go.activeInHierarchy) on.Add(label);
		AnimHelper pulse = p.gems.bannerPulseAnimation;
		// The banner counts as pulsing when layer 0's current state hash equals the hash of `Base
		// Layer.` plus the pulse state's name, the same path that `Scene.Anim` registers. The
		// banner is active here, so `gemsBanner` is in the list and `IndexOf` finds it.
		if (ui.gemsBannerUI.activeInHierarchy && pulse.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer." + pulse.stateName))
			on[on.IndexOf("gemsBanner")] = "gemsBanner (pulsing: not enough gems)";
		// The controls hint is listed with its current text; it counts only while it and the
		// overlay above it are active.
		if (p.gameOverlay.controlTutorialText != null && p.gameOverlay.controlTutorialText.gameObject.activeInHierarchy)
			on.Add("hint \"" + p.gameOverlay.controlTutorialText.text + "\"");
		// Pop-up entries that are null, destroyed or lack the component are skipped; each shown
		// prize prints its title and description.
		foreach (GameObject go in p.prizeManager.prizeObjects)
		{
			PrizeObject prize = go == null ? null : go.GetComponent<PrizeObject>();
			if (prize != null && go.activeInHierarchy) on.Add("prize \"" + prize.titleText.text + ": " + prize.descriptionText.text + "\"");
		}
		foreach (GameObject go in p.promotionsManager.promoObjects)
		{
			PromoObject promo = go == null ? null : go.GetComponent<PromoObject>();
			if (promo != null && go.activeInHierarchy) on.Add("promo \"" + promo.titleText.text + ": " + promo.descriptionText.text + "\"");
		}
		Pipesession s = Pipesession.instance;
		// The loading screen belongs to the session object, so it can be listed even when no other
		// screen is active.
		if (s != null && s.loadingScreen.loadingscreenObject.activeInHierarchy) on.Add("loading");
		return on;
	}

	static void ReportScreens()
	{
		string now = string.Join(", ", screens());
		// Only a change in the joined string is printed, so a reordering also counts as a change.
		if (now == lastScreens) return;
		lastScreens = now;
		// "(none)" marks the moment the last screen closed.
		Say("screens: " + (now.Length > 0 ? now : "(none)"));
	}

	// The state, a `name: value` line each.
	public static List<string> status()
	{
		List<string> lines = new List<string>();
		Pipeline p = Pipeline.instance;
		Pipesession s = Pipesession.instance;
		// Both the scene's pipeline and the session must exist before any field below can be read.
		if (p == null || s == null) { lines.Add("scene: not loaded"); return lines; }
		Attributes a = p.attributes;
		Career career = s.career;
		int level = (int)career.level.Value;
		Vector3 at = p.player.transform.position;
		lines.Add("screens: " + string.Join(", ", screens()));
		lines.Add("timeScale: " + F(Time.timeScale));
		// Candy is shown against the requirement for the current career level.
		lines.Add("candy: " + a.candy + " / " + p.leveling.candyRequirement(level));
		lines.Add("energy: " + a.energy + " / " + a.maxEnergy);
		lines.Add("multiplier: " + a.multiplier);
		lines.Add("shields: " + a.shields);
		lines.Add("jumps: " + a.stat_jumps);
		lines.Add("dead: " + (a.dead ? "yes" : "no"));
		lines.Add("gameOverText: " + (string.IsNullOrEmpty(p.gameOver.gameOverDescription) ? "-" : p.gameOver.gameOverDescription));
		lines.Add("position: " + F(at.x) + ", " + F(at.y));
		lines.Add("grounded: " + (p.player.grounding.grounded ? "yes" : "no"));
		lines.Add("platforms: " + p.endlessMode.platforms.Count);
		// Both the saved balance and the balance the gems display holds are printed, so a
		// difference between them shows.
		lines.Add("gems: " + (int)career.gems.Value + " (shown " + p.gems.gemsDisplayBalance + ")");
		lines.Add("level: " + level);
		int rank = (int)career.rank.Value;
		string[] rankNames = p.language.instance.leveling.ranks;
		// The rank name is added only when the rank indexes the language's rank list; with the
		// five names the scene builds, rank 2 prints `2 (Gold)` and rank 5 prints just `5`.
		lines.Add("rank: " + rank + (rank >= 0 && rank < rankNames.Length ? " (" + rankNames[rank] + ")" : ""));
		lines.Add("rankStreak: " + (int)career.rankTargetStreak.Value);
		lines.Add("highScore: " + (int)career.highScore.Value);
		List<string> items = new List<string>();
		foreach (Inventory.SaveItem item in s.inventory.items)
		{
			// Only set items are listed: date items with a nonzero span, in minutes (90 seconds
			// prints `1.5 min`), and int items that are not 0. Other types and zero values are
			// left out.
			if (item.type == Inventory.SaveItem.DataType.Date && item._date != TimeSpan.Zero)
				items.Add(item.itemName + " " + F((float)item._date.TotalMinutes) + " min");
			else if (item.type == Inventory.SaveItem.DataType.Int && item._int != 0)
				items.Add(item.itemName + " " + item._int);
		}
		lines.Add("inventory: " + (items.Count > 0 ? string.Join(", ", items) : "-"));
		lines.Add("settings: sound " + OnOff(s.settings.sfx.Value) + ", music " + OnOff(s.settings.music.Value) + ", vibration " + OnOff(s.settings.vibration.Value));
		List<string> mixer = new List<string>();
		// Reads the four exposed mixer levels under the same `_Volume` names that `Scene` sets at
		// 0 dB.
		foreach (string name in new[] { "Master", "Music", "Effects", "UI" })
		{
			float db;
			s.audioMixer.GetFloat(name + "_Volume", out db);
			mixer.Add(name + " " + F(db) + " dB");
		}
		lines.Add("mixer: " + string.Join(", ", mixer));
		AudioSource music = s.music.audioSource;
		// A playing clip prints its name, position and volume. Otherwise the line says `none`,
		// naming the assigned clip as next when there is one.
		lines.Add("song: " + (music.isPlaying && music.clip != null
			? music.clip.name + " at " + F(music.time) + " s, volume " + F(music.volume)
			: "none" + (music.clip != null ? " (next: " + music.clip.name + ")" : "")));
		List<string> sounds = new List<string>();
		// Each playing source in either pool is listed with its pool and pitch, so a sound played
		// twice at once appears twice.
		foreach (var (pool, sources) in new[] { ("effects", p.soundManager.audioSources_soundEffects), ("UI", p.soundManager.audioSources_UI) })
			foreach (AudioSource source in sources)
				if (source.isPlaying && source.clip != null) sounds.Add(source.clip.name + " (" + pool + ", pitch " + F(source.pitch) + ")");
		lines.Add("sounds: " + (sounds.Count > 0 ? string.Join(", ", sounds) : "-"));
		return lines;
	}

	static string OnOff(bool on) { return on ? "on" : "off"; }

	/// <summary>
	/// Up to two decimals with trailing zeros dropped, invariant culture: 1.5 gives `1.5`, 2 gives
	/// `2`, 0.333 gives `0.33`.
	/// </summary>
	static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

	/// <summary>
	/// The two-space indent sets answers apart from the `&gt; ` echo of each command.
	/// </summary>
	static void Say(string text) { Console.WriteLine("  " + text); }
}
