/*
 * Drives the game end to end. Each test calls Play.start for a fresh world with its own save
 * folder, and often Play.run to get into a run. It then moves the world on with named clicks, Host
 * button presses and timed waits, and checks UI objects, the scene's managers through p, and the
 * career, settings and inventory through s. Tests that restart with Commands.Start on the same
 * folder check what the save carries over. The tests share static game instances, so they run one
 * at a time, as Play's assembly attribute sets.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;
using static Play;

// One short test for each thing the game sets out to do, through the example's scene.
public class JobTests
{
	[Fact]
	public void startUpOpensTheMenuWithBothBannersAndPlaysMusic()
	{
		// After Play.start's four-second wait the splash has given way to the menu, time runs at
		// normal speed and the effects group sits at 0 dB.
		Play.start();
		Assert.True(Play.on(p.uiManager.mainMenuUI));
		Assert.True(Play.on(p.uiManager.gemsBannerUI));
		Assert.True(Play.on(p.uiManager.levelingBannerUI));
		Assert.False(Play.on(p.uiManager.splashScreenUI));
		Assert.Equal(1, Time.timeScale);
		float effects;
		s.audioMixer.GetFloat("Effects_Volume", out effects);
		Assert.Equal(0, effects);
		Assert.True(s.music.audioSource.isPlaying);
	}

	[Fact]
	public void aRunShowsTheChargeTutorialOnceThenTheOverlay()
	{
		Play.start();
		// The first run in a fresh world shows the charge-controls tutorial after 1.5 s and
		// records one showing in the inventory.
		Play.click("play");
		Play.wait(1.5f);
		Assert.True(Play.on(p.tutorialManager.chargeControls.UI_Object));
		Assert.Equal(1, Play.item(Inventory.ItemName.Tut_ChargeControls));
		Play.click("tutorialOk");
		Play.wait(1);
		Assert.True(Play.on(p.uiManager.gameOverlayUI));
		Assert.False(p.inputManager.inUI);

		// After a death and a retry the tutorial is not shown again, so the overlay appears
		// straight away.
		Play.die();
		Play.click("retry");
		Play.wait(3);
		Assert.False(Play.on(p.tutorialManager.chargeControls.UI_Object));
		Assert.True(Play.on(p.uiManager.gameOverlayUI));
	}

	[Fact]
	public void aFullChargeFlingsRightAndSpendsOneEnergy()
	{
		Play.start();
		Play.run();
		PlayerController player = p.player;
		float x = player.transform.position.x;
		int energy = p.attributes.energy;
		// Holding the fling button for 1.3 s charges the jump to its maximum force. A single
		// Host.Frame after release is enough for the energy to be spent, and 1.5 s later the yeti
		// is more than 5 units right of where it began.
		Host.SetButton(Commands.FlingButton, true);
		Play.wait(1.3f);
		Assert.Equal(player.flingJump.maxForce, player.flingJump.force);
		Host.SetButton(Commands.FlingButton, false);
		Host.Frame();
		Assert.Equal(energy - 1, p.attributes.energy);
		Play.wait(1.5f);
		Assert.True(player.transform.position.x > x + 5);
		Assert.Equal(1, p.attributes.stat_jumps);
	}

	[Fact]
	public void theLevelGrowsAheadOfTheCameraAndIsErasedBehind()
	{
		Play.start();
		Play.run();
		Assert.True(p.player.grounding.grounded);
		// Keeps the first platform so that, once erased, it compares equal to null through Unity's
		// destroyed-object equality.
		Platform first = p.endlessMode.platforms[0];
		float end = p.endlessMode.platforms.Max(pl => pl.transform.position.x);
		// Teleports the yeti 30 units up in 5-unit steps until it is 20 past the furthest
		// platform, waiting 0.1 s at each step so the level can spawn ahead and erase behind. With
		// end at 40 that is 12 steps, from x = 0 to 55.
		for (float x = 0; x < end + 20; x += 5)
		{
			p.player.transform.position = new Vector3(x, 30, 0);
			Play.wait(0.1f);
		}
		Assert.True(first == null);
		Assert.True(p.endlessMode.platforms.Max(pl => pl.transform.position.x) > end + 20);
		// The grown level holds at least one platform whose type is not Static.
		Assert.Contains(p.endlessMode.platforms, pl => pl.type != Platform.PlatformType.Static);
		// The scene places the water at (0, -1) in its background.
		Water water = Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Water>()).First(w => w != null);
		// The water's distance from (0, -1) must equal its rotationRadius to three decimals; a
		// water at (3, 3) gives sqrt(9 + 16) = 5.
		Vector3 at = water.transform.localPosition;
		Assert.Equal(water.rotationRadius, Math.Sqrt(at.x * at.x + (at.y + 1) * (at.y + 1)), 3);
	}

	[Fact]
	public void candyInReachGivesEnergyThenScoreAndTheGoalMessage()
	{
		Play.start();
		// Five minutes of ExtraEnergy before the run make the overlay show the energy booster
		// segments checked below.
		s.inventory.get(Inventory.ItemName.ExtraEnergy)._date = TimeSpan.FromMinutes(5);
		Play.run();
		// The energy booster's three segments: the third shows its right-end sprite.
		Assert.Same(p.gameOverlay.rightEmptySprite, p.gameOverlay.emptySegment3.image.sprite);
		// A destroyed sprite rect leaves the updater's batch.
		UnityEngine.Object.Destroy(p.gameOverlay.emptySegment3.gameObject);
		Play.wait(0.1f);
		Assert.DoesNotContain(p.gameOverlay.emptySegment3, p.spriteRectUpdater.batch);
		// With energy at zero the candy first refills energy to maxEnergy, so 0.3 s in none of it
		// counts as score yet; the count reaches the goal 1.5 s later.
		p.attributes.energy = 0;
		int goal = p.leveling.candyRequirement(1);
		for (int i = 0; i < goal; i++)
		{
			// Spawns the goal's candies in a row 1 unit above the yeti, starting 1 unit ahead and
			// 0.3 apart: for a goal of 3 the x offsets are 1, 1.3 and 1.6. Parenting with
			// worldPositionStays false keeps those coordinates as positions local to the entities
			// layer.
			GameObject candy = UnityEngine.Object.Instantiate(p.endlessMode.goopProperties.goopPrefab, p.player.transform.position + new Vector3(1 + i * 0.3f, 1, 0), Quaternion.identity) as GameObject;
			candy.transform.SetParent(p.endlessMode.entitiesLayer.transform, false);
		}
		Play.wait(0.3f);
		Assert.Equal(p.attributes.maxEnergy, p.attributes.energy);
		Assert.Equal(0, p.attributes.candy);
		Play.wait(1.5f);
		Assert.Equal(goal, p.attributes.candy);
		// Reaching the level-1 requirement shows the level-up text as the combo message.
		Assert.Equal(p.language.instance.gameOverlay.levelUp, p.gameOverlay.comboText.text);
	}

	[Fact]
	public void fallingBelowTheKillLineEndsTheRunWithItsText()
	{
		Play.start();
		Play.run();
		Play.die();
		Assert.True(p.attributes.dead);
		Assert.True(Play.on(p.uiManager.gameOverUI));
		Assert.Equal(p.language.instance.gameOver.verticalKill.current, p.gameOver.descriptionText.text);
	}

	[Fact]
	public void gameOverAtTheRequirementLevelsUpAndSaves()
	{
		// The folder is kept so the test can check for the save file written at game over.
		string folder = Play.start();
		Play.run();
		TimeSpan played = p.uiManager.gameTimeSpan;
		Play.wait(1);
		// A second of play adds a second to the game time that the stats keep.
		Assert.Equal(1, (p.uiManager.gameTimeSpan - played).TotalSeconds, 2);
		// Candy at the level-1 requirement makes the game over raise the level to 2, store the
		// candy as the high score, count one game played and write the save file. The level-up
		// tutorial follows 2 s later.
		p.attributes.candy = p.leveling.candyRequirement(1);
		Play.die();
		Assert.Equal(2, (int)s.career.level.Value);
		Assert.Equal(p.attributes.candy, (int)s.career.highScore.Value);
		Assert.Equal(1, Play.item(Inventory.ItemName.Anal_GamesPlayed));
		Assert.True(File.Exists(Path.Combine(folder, p.saveManager.localSaveFileName)));
		Play.wait(2);
		Assert.True(Play.on(p.tutorialManager.levelUp.UI_Object));
	}

	[Fact]
	public void pauseStopsTimeAndResumeRestartsIt()
	{
		Play.start();
		Play.run();
		// Escape goes through a text command. The pause menu sets the time scale to 0, and resume
		// sets it back to 1.
		Commands.Run("key escape");
		Play.wait(1);
		Assert.True(Play.on(p.uiManager.pauseMenuUI));
		Assert.Equal(0, Time.timeScale);
		Play.click("resume");
		Play.wait(1);
		Assert.False(Play.on(p.uiManager.pauseMenuUI));
		Assert.Equal(1, Time.timeScale);
		Assert.True(Play.on(p.uiManager.gameOverlayUI));
	}

	[Fact]
	public void theSoundToggleMutesTheMixerAndSavesTheFlag()
	{
		string folder = Play.start();
		Play.click("options");
		Play.wait(1);
		// Turning sound off drops master volume to -80 dB, the mixer's floor, and clears the sfx
		// flag. Restarting on the same folder shows that the flag was saved.
		Play.click("sound");
		float master;
		s.audioMixer.GetFloat("Master_Volume", out master);
		Assert.Equal(-80, master);
		Assert.False(s.settings.sfx.Value);
		Commands.Start(folder);
		Play.wait(4);
		Assert.False(s.settings.sfx.Value);
	}

	[Fact]
	public void theAppStoreRefusesPaymentButACompletedPurchaseAddsThePack()
	{
		Play.start();
		Play.click("gemsStore");
		Play.wait(1);
		p.gems.gemEmitter.transform.position = new Vector3(100, 50, 0);
		// The click itself succeeds but adds no gems. Only CompletePurchase with the product id
		// credits package1's quantity and counts one purchase.
		Assert.True(Play.click("pack1"));
		Assert.Equal(0, (int)s.career.gems.Value);
		UnityPurchasing.CompletePurchase("gemsPack1");
		int pack = p.gems.package1.quantityValue;
		Assert.Equal(pack, (int)s.career.gems.Value);
		Assert.Equal(1, Play.item(Inventory.ItemName.Anal_Purchases));
		Play.wait(0.5f);
		GemsUI gem = Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<GemsUI>()).First(g => g != null);
		// Half a second later a gem effect is on screen with a red channel of at least 230/255.
		Assert.InRange(gem.image.color.r, 230 / 255f, 1f);
		// It started on the emitter and only jitters a little while it scales up.
		Assert.True(Math.Abs(gem.startPos.x) < 5 && Math.Abs(gem.startPos.y) < 5);
		// After 4 s the displayed balance has counted up to the pack size.
		Play.wait(4);
		Assert.Equal(pack, p.gems.gemsDisplayBalance);
	}

	[Fact]
	public void aPowerUpBoughtWithGemsAddsItsMinutesAndWithoutGemsNothingChanges()
	{
		Play.start();
		PowerUps.PackageProperties magnet = p.powers.magnetPackage;
		// One gem more than the magnet price means the purchase leaves exactly 1 gem. That is too
		// little for the energy pack, so the later energy click changes neither the gems nor
		// ExtraEnergy.
		s.career.gems.Value = magnet.priceValue + 1;
		Play.click("powerUps");
		Play.wait(1);
		Play.click("magnet");
		Assert.Equal(1, (int)s.career.gems.Value);
		Assert.Equal(magnet.quantityValue, s.inventory.get(Inventory.ItemName.SuperMagnet)._date.TotalMinutes);
		// A purchase opens the prize screen, which has to be claimed before the store takes the
		// next click.
		Assert.True(p.prizeManager.inUI);
		Play.click("claim");
		Play.wait(1);
		Play.click("energy");
		Assert.Equal(1, (int)s.career.gems.Value);
		Assert.Equal(TimeSpan.Zero, s.inventory.get(Inventory.ItemName.ExtraEnergy)._date);
	}

	[Fact]
	public void aRouletteSpinAwardsItsWinningBoxWhenClaimed()
	{
		Play.start();
		// Exactly the spin cost, so paying leaves 0 gems.
		s.career.gems.Value = p.roulette.gemsCost;
		Play.click("roulette");
		Play.wait(1);
		Play.click("ok");
		Assert.Equal(0, (int)s.career.gems.Value);
		Play.wait(1);
		Play.click("spin");
		Play.wait(15);
		Assert.True(p.prizeManager.inUI);
		// The winner and the counts are read before claiming, so each case checks only what the
		// claim adds. Timed power-ups start at zero in a fresh world, so their minutes equal
		// prizeValue. Any other prize type must leave the roulette screen open.
		PrizeManager.PrizeProperties prize = p.roulette.currentWinner.prizeProperties;
		int gems = (int)s.career.gems.Value;
		int shields = Play.item(Inventory.ItemName.ShieldProtection);
		Play.click("claim");
		Play.wait(1);
		switch (prize.prizeType)
		{
			case PrizeManager.PrizeType.GEMS: Assert.Equal(gems + prize.prizeValue, (int)s.career.gems.Value); break;
			case PrizeManager.PrizeType.PWR_SHIELD: Assert.Equal(shields + prize.prizeValue, Play.item(Inventory.ItemName.ShieldProtection)); break;
			case PrizeManager.PrizeType.PWR_MAGNET: Assert.Equal(prize.prizeValue, s.inventory.get(Inventory.ItemName.SuperMagnet)._date.TotalMinutes); break;
			case PrizeManager.PrizeType.PWR_ENERGY: Assert.Equal(prize.prizeValue, s.inventory.get(Inventory.ItemName.ExtraEnergy)._date.TotalMinutes); break;
			case PrizeManager.PrizeType.PWR_MULTIPLIER: Assert.Equal(prize.prizeValue, s.inventory.get(Inventory.ItemName.MultiplierBooster)._date.TotalMinutes); break;
			default: Assert.True(Play.on(p.uiManager.rouletteUI)); break;
		}
	}

	[Fact]
	public void aLevelUpOffersTheAdRouletteWhichOpensTheRouletteWhenTheAdFinished()
	{
		Play.start();
		Play.run();
		// A level-up game over. Dismissing the level-up tutorial leads to the ad promotion, and
		// clicking its ad opens the roulette and closes the promotion.
		p.attributes.candy = p.leveling.candyRequirement(1);
		Play.die();
		Play.click("tutorialOk");
		Play.wait(2);
		Assert.True(p.promotionsManager.inUI);
		Assert.False(Play.on(p.uiManager.rouletteUI));
		Play.click("a");
		Play.wait(1);
		Assert.True(Play.on(p.uiManager.rouletteUI));
		Assert.False(p.promotionsManager.inUI);
	}

	[Fact]
	public void aSavedGameLoadsBackAChangedFileIsRefusedAndResetReturnsToDefaults()
	{
		string folder = Play.start();
		// Saved values load back after a restart on the same folder.
		s.career.gems.Value = 42;
		s.career.level.Value = 5;
		p.saveManager.save();
		Commands.Start(folder);
		Play.wait(4);
		Assert.Equal(42, (int)s.career.gems.Value);
		Assert.Equal(5, (int)s.career.level.Value);

		string file = Path.Combine(folder, p.saveManager.localSaveFileName);
		char[] text = File.ReadAllText(file).ToCharArray();
		// Flips the lowest bit of the middle character, so for example 'a' (97) becomes '`' (96).
		// The changed file is refused on load, which leaves gems at 0.
		text[text.Length / 2] = (char)(text[text.Length / 2] ^ 1);
		File.WriteAllText(file, new string(text));
		Commands.Start(folder);
		Play.wait(4);
		Assert.Equal(0, (int)s.career.gems.Value);

		// Level 5 is saved first, so the level of 1 still seen after the return to the menu comes
		// from the reset and not from an empty save.
		s.career.level.Value = 5;
		p.saveManager.save();
		Play.click("options");
		Play.wait(1);
		Play.click("resetProgress");
		Assert.Equal(1, (int)s.career.level.Value);
		Play.wait(3);
		Assert.True(Play.on(p.uiManager.mainMenuUI));
		Assert.Equal(1, (int)s.career.level.Value);
	}

	[Fact]
	public void theLeaderboardKeepsTheScoreReportedAtGameOver()
	{
		Play.start();
		Play.run();
		p.attributes.candy = 2;
		Play.die();
		// Social.Active is the local platform here, which records reported scores by leaderboard
		// id. The checks expect 2 candy as the high score and level 1, since 2 is below the
		// level-1 requirement of 3.
		LocalPlatform platform = (LocalPlatform)Social.Active;
		Assert.Equal(2L, platform.scores[s.leaderboard.googlePlay_HighScore]);
		Assert.Equal(1L, platform.scores[s.leaderboard.googlePlay_HighLevel]);
	}

	[Fact]
	public void aClickPlaysTheUiSoundAndAFullPoolReusesTheSourceFurthestThrough()
	{
		Play.start();
		AudioSource[] pool = p.soundManager.audioSources_UI;
		Play.click("options");
		// A click plays the click sound on one of the UI sources.
		Assert.Contains(pool, a => a.isPlaying && a.clip.name == Scene.ClickSound);
		Play.wait(2);
		// After 2 s of quiet, plays one sound per source 0.1 s apart, so pool[0] is furthest
		// through its clip once the pool is full. The next sound replaces that source, and the
		// newest source keeps its clip.
		foreach (AudioSource source in pool)
		{
			p.soundManager.UI_playSound("award");
			Play.wait(0.1f);
		}
		p.soundManager.UI_playSound("promo");
		Assert.Equal("promo", pool[0].clip.name);
		Assert.Equal("award", pool[pool.Length - 1].clip.name);
	}

	[Fact]
	public void theTextureCacheCopiesRgba4444IntoRgba32OncePerName()
	{
		Play.start();
		TextureManager textures = new GameObject("Textures").AddComponent<TextureManager>();
		Texture2D original = new Texture2D(4, 4, TextureFormat.RGBA4444, false);
		// A new name on every run keeps earlier cache entries from answering.
		original.name = "cache " + Guid.NewGuid();
		// An RGBA4444 texture comes back as a separate RGBA32 copy, and a second call with the
		// same name returns that same copy. A sprite of that name gets a sprite on the copy,
		// cached in the same way.
		Texture2D copy = textures.setupTexture(original);
		Assert.NotSame(original, copy);
		Assert.Equal(TextureFormat.RGBA32, copy.format);
		Assert.Same(copy, textures.setupTexture(original));
		Sprite sprite = Sprite.Create(original, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100);
		sprite.name = original.name;
		Sprite spriteCopy = textures.setupSprite(sprite);
		Assert.Same(copy, spriteCopy.texture);
		Assert.Same(spriteCopy, textures.setupSprite(sprite));
	}
}
