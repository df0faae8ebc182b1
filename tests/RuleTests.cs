/*
 * Checks the game's rules one at a time. Some tests call managers straight after Play.start, and
 * others play through Play.run and Play.die. The helpers gameOver, claim and hazardAtThePlayer
 * wrap setups that several checks repeat. gameOver starts a new world on every call, so its cases
 * do not affect each other.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Play;

// The rules, branches and error paths that the game rests on.
public class RuleTests
{
	[Fact]
	public void candyRequirementGrowsWithTheLevelClampedToOneAndMaxLevel()
	{
		Play.start();
		Leveling leveling = p.leveling;
		// Level 1 needs 3 candy and level 10 needs 31. Levels below 1 count as 1, and levels above
		// maxLevel count as maxLevel.
		Assert.Equal(3, leveling.candyRequirement(1));
		Assert.Equal(31, leveling.candyRequirement(10));
		Assert.Equal(leveling.candyRequirement(1), leveling.candyRequirement(0));
		Assert.Equal(leveling.candyRequirement(leveling.maxLevel), leveling.candyRequirement(leveling.maxLevel + 5));
	}

	// A game over at that rank and streak with that much candy: the rank and streak after it.
	static (int rank, int streak) gameOver(int rank, int streak, int candy)
	{
		Play.start();
		Play.run();
		s.career.rank.Value = rank;
		s.career.rankTargetStreak.Value = streak;
		p.attributes.candy = candy;
		Play.die();
		return ((int)s.career.rank.Value, (int)s.career.rankTargetStreak.Value);
	}

	[Fact]
	public void rankStreaksMoveTheRankUpOrDownAndANearMissRestartsTheCount()
	{
		Play.start();
		Leveling.Rank[] ranks = p.leveling.ranks;
		int up = p.leveling.rankUpMinStreak, down = p.leveling.rankDownMinStreak;
		// Rank 0, one game short of the up streak and reaching ranks[0].minScore, rises to rank 1
		// with the streak reset to 0. If rankUpMinStreak were 3, a streak of 2 plus this game
		// would make 3.
		Assert.Equal((1, 0), gameOver(0, up - 1, ranks[0].minScore));
		// Rank 2, one game short of the down streak and with no candy, falls to rank 1 with the
		// streak at 0.
		Assert.Equal((1, 0), gameOver(2, 1 - down, 0));
		// Rank 2 at streak -1, scoring ranks[1].minScore, keeps rank 2 and ends at streak -1.
		Assert.Equal((2, -1), gameOver(2, -1, ranks[1].minScore));
	}

	[Fact]
	public void offersComeByCountOrByTimeAndCheckOnlyChangesNothing()
	{
		Play.start();
		OfferManager offers = s.offerManager;
		DateTime now = s.career.lastGameOverDate.Value;
		// A huge minTime leaves only the count deciding. The first call counts to 1, below
		// offerMin 2. The check-only call returns true and leaves the count at 1. The real call
		// then offers and resets the count to 0.
		OfferManager.OfferProperties byCount = new OfferManager.OfferProperties { offerMin = 2, minTime = 1e9f, lastTime = now };
		Assert.False(offers.offerGameOverGood(byCount));
		Assert.True(offers.offerGameOverGood(byCount, true));
		Assert.Equal(1, byCount.offerIterator);
		Assert.True(offers.offerGameOverGood(byCount));
		Assert.Equal(0, byCount.offerIterator);

		// A high offerMin leaves only time deciding. Two minutes since lastTime passes minTime 60,
		// so the offer goes out and lastTime becomes the career's last game-over date, which makes
		// an immediate second call false.
		OfferManager.OfferProperties byTime = new OfferManager.OfferProperties { offerMin = 100, minTime = 60, lastTime = now.AddMinutes(-2) };
		Assert.True(offers.offerGameOverGood(byTime));
		Assert.Equal(now, byTime.lastTime);
		Assert.False(offers.offerGameOverGood(byTime));

		// With offers disabled, even an offerMin of 0 is refused.
		offers.enableOffers = false;
		Assert.False(offers.offerGameOverGood(new OfferManager.OfferProperties { offerMin = 0 }));
	}

	[Fact]
	public void aTutorialShowsBetweenItsMinAndMaxRequestsAndCallsBackOnARefusal()
	{
		Play.start();
		TutorialManager.TutorialProperties tutorial = p.tutorialManager.levelUp;
		// Allowing 1 to 2 requests: the first prompt is refused and runs its callback. The second
		// shows the tutorial and puts input into the UI, and dismissing it runs the callback too.
		// A third prompt, past the max, shows nothing. The inventory ends at 2.
		tutorial.minRequests = 1;
		tutorial.maxRequests = 2;
		int refused = 0;
		Assert.False(tutorial.prompt(() => refused++, true, true));
		Assert.Equal(1, refused);
		Assert.True(tutorial.prompt(() => refused++, true, true));
		Assert.True(Play.on(tutorial.UI_Object));
		Assert.True(p.inputManager.inUI);
		Play.click("tutorialOk");
		Play.wait(1);
		Assert.Equal(2, refused);
		Assert.False(tutorial.prompt(null, true, false));
		Assert.Equal(2, Play.item(Inventory.ItemName.Tut_LevelUp));

		TutorialManager.TutorialProperties energy = p.tutorialManager.energyRules;
		// With tutorials disabled, a prompt runs its callback and shows nothing, yet the inventory
		// still records 1.
		p.tutorialManager.enableTutorials = false;
		Assert.False(energy.prompt(() => refused++, true, true));
		Assert.Equal(3, refused);
		Assert.False(Play.on(energy.UI_Object));
		Assert.Equal(1, Play.item(Inventory.ItemName.Tut_Energy));
	}

	[Fact]
	public void inventoryRealignsPurchasesRaisesNegativesAndResetKeepsTheKeptItems()
	{
		Play.start();
		Inventory inventory = s.inventory;
		inventory.get(Inventory.ItemName.Anal_GemsPack1)._int = 2;
		inventory.get(Inventory.ItemName.Anal_GemsPack3)._int = 1;
		inventory.get(Inventory.ItemName.Anal_Purchases)._int = 7;
		inventory.get(Inventory.ItemName.ShieldProtection)._int = -3;
		inventory.get(Inventory.ItemName.SuperMagnet)._date = TimeSpan.FromMinutes(-5);
		// Serializing realigns Anal_Purchases with the pack counts, 2 + 1 = 3, and raises the
		// negative count and the negative time to zero.
		inventory.getJSONObject();
		Assert.Equal(3, Play.item(Inventory.ItemName.Anal_Purchases));
		Assert.Equal(0, Play.item(Inventory.ItemName.ShieldProtection));
		Assert.Equal(TimeSpan.Zero, inventory.get(Inventory.ItemName.SuperMagnet)._date);

		inventory.get(Inventory.ItemName.Tut_ChargeControls)._int = 4;
		// Reset clears the tutorial counters but keeps the purchase count.
		inventory.reset();
		Assert.Equal(0, Play.item(Inventory.ItemName.Tut_ChargeControls));
		Assert.Equal(3, Play.item(Inventory.ItemName.Anal_Purchases));
	}

	// Awards the prize and claims it.
	static void claim(PrizeManager.PrizeType type, int value, bool autoGiveReward = true)
	{
		// No callback is passed. With autoGiveReward false the prize is shown but gives nothing on
		// claim.
		p.prizeManager.award(new PrizeManager.PrizeProperties { prizeType = type, prizeValue = value }, null, autoGiveReward);
		Play.wait(0.5f);
		Play.click("claim");
		Play.wait(1);
	}

	[Fact]
	public void aClaimedPrizeGivesItsRewardAndNoneWithoutAutoGiveReward()
	{
		Play.start();
		claim(PrizeManager.PrizeType.PWR_MAGNET, 5);
		claim(PrizeManager.PrizeType.PWR_ENERGY, 6);
		claim(PrizeManager.PrizeType.PWR_MULTIPLIER, 7);
		claim(PrizeManager.PrizeType.PWR_SHIELD, 2);
		claim(PrizeManager.PrizeType.GEMS, 30);
		// This second gems prize is not given, so gems stay at 30 rather than 80.
		claim(PrizeManager.PrizeType.GEMS, 50, false);
		Assert.Equal(5, s.inventory.get(Inventory.ItemName.SuperMagnet)._date.TotalMinutes);
		Assert.Equal(6, s.inventory.get(Inventory.ItemName.ExtraEnergy)._date.TotalMinutes);
		Assert.Equal(7, s.inventory.get(Inventory.ItemName.MultiplierBooster)._date.TotalMinutes);
		Assert.Equal(2, Play.item(Inventory.ItemName.ShieldProtection));
		Assert.Equal(30, (int)s.career.gems.Value);
		Assert.False(Play.on(p.uiManager.rouletteUI));
		// A roulette prize opens the roulette screen when claimed.
		claim(PrizeManager.PrizeType.ROULETTE, 1);
		Assert.True(Play.on(p.uiManager.rouletteUI));
	}

	[Fact]
	public void aSpinQueuedWhileTheWheelIsOpenCanBeSpunAfterTheAward()
	{
		Play.start();
		// A second intro while the wheel is open queues another spin. After the first spin is
		// claimed the wheel stays open with its cursor, and spinning again starts at
		// initialSpinVelocity times velocityScalar.
		p.roulette.intro();
		Play.wait(1);
		p.roulette.intro();
		Play.click("spin");
		Play.wait(15);
		Play.click("claim");
		Play.wait(1);
		Assert.True(Play.on(p.uiManager.rouletteUI));
		Assert.True(Play.on(p.roulette.cursorObject));
		Play.click("spin");
		Assert.Equal(p.roulette.initialSpinVelocity * p.roulette.velocityScalar, p.roulette.spinVelocity);
	}

	[Fact]
	public void aSaveWithoutItsHashOrWithAWrongOneIsRefused()
	{
		string folder = Play.start();
		string file = Path.Combine(folder, p.saveManager.localSaveFileName);
		s.career.gems.Value = 77;
		p.saveManager.save();
		// The same jumbler_v1 call with the secret key reads the file as JSON here and writes the
		// changed text back below.
		string json = Crypto.jumbler_v1(File.ReadAllText(file), Crypto.secretKey());
		// Takes the hash field as 41 characters: 8 for the name, colon and opening quote, 32 for
		// the value, and 1 for the closing quote.
		string hash = json.Substring(json.IndexOf("\"hash\":\""), 8 + 32 + 1);
		// No hash, then a hash of the right length that does not match.
		foreach (string changed in new[] { json.Replace("," + hash, ""), json.Replace(hash, "\"hash\":\"" + new string('0', 32) + "\"") })
		{
			File.WriteAllText(file, Crypto.jumbler_v1(changed, Crypto.secretKey()));
			// Gems are zeroed before each load, so a refused file shows as 0 instead of the 77
			// that was saved.
			s.career.gems.Value = 0;
			p.saveManager.load();
			Assert.Equal(0, (int)s.career.gems.Value);
		}
	}

	[Fact]
	public void theMagnetPaysTheFirstSecondAndThirdCandyOfACombo()
	{
		Play.start();
		Play.run();
		Vector3 at = p.player.transform.position;
		for (int i = 0; i < 3; i++)
			UnityEngine.Object.Instantiate(p.endlessMode.goopProperties.goopPrefab, at, Quaternion.identity);
		Play.wait(0.1f);
		int[] paid = Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<GoopUI>()).Where(g => g != null).Select(g => g.worthXp).ToArray();
		Assert.Equal(new[] { 1, 4, 6 }, paid);
		Assert.Equal(2, p.attributes.multiplier);
	}

	[Fact]
	public void anAnimationsFinishCallbackRunsOnlyAfterItsStateIsLeft()
	{
		Play.start();
		GameObject go = new GameObject("Animated");
		Animator animator = go.AddComponent<Animator>();
		// The Show state lasts 0.5 s, so the callback has not run at 0.3 s and has run by 0.7 s.
		animator.AddState("Base Layer.Show", "show", 0.5f);
		AnimHelper show = new AnimHelper { animator = animator, stateName = "Show", triggerName = "show", endStateName = "" };
		// other waits for an end state named Hide that never comes, so its callback never runs.
		AnimHelper other = new AnimHelper { animator = animator, stateName = "Show", triggerName = "show", endStateName = "Hide" };
		show.Initialize(go);
		other.Initialize(go);
		int finished = 0;
		bool otherFinished = false;
		show.Trigger();
		show.FinishCallback(() => finished++);
		Play.wait(0.3f);
		Assert.Equal(0, finished);
		Play.wait(0.4f);
		Assert.Equal(1, finished);
		// Ending a finished animation does not call back again.
		show.End();
		Assert.Equal(1, finished);

		other.Trigger();
		other.FinishCallback(() => otherFinished = true);
		Play.wait(1);
		Assert.False(otherFinished);
	}

	[Fact]
	public void theLoadingScreenCallsBackOnlyAfterBothTheFadeAndTheAnimation()
	{
		Play.start();
		LoadingScreen loading = s.loadingScreen;
		bool done = false;
		// With a 1 s sound fade the intro calls back between 0.7 s and 1.2 s, not before the fade
		// ends.
		loading.soundFadeTime = 1;
		loading.loadingIntro(() => done = true);
		Play.wait(0.7f);
		Assert.False(done);
		Play.wait(0.5f);
		Assert.True(done);

		done = false;
		// With a 0.05 s fade the outro still has not called back at 0.2 s, so the animation is
		// what holds it. It has called back by 0.7 s, and the screen is hidden.
		loading.soundFadeTime = 0.05f;
		loading.loadingOutro(() => done = true);
		Play.wait(0.2f);
		Assert.False(done);
		Play.wait(0.5f);
		Assert.True(done);
		Assert.False(loading.loadingscreenObject.activeInHierarchy);

		// An intro whose callback starts the outro: the outro still ends and hides the screen.
		done = false;
		loading.loadingIntro(() => loading.loadingOutro(() => done = true));
		Play.wait(2);
		Assert.True(done);
		Assert.False(loading.loadingscreenObject.activeInHierarchy);
	}

	[Fact]
	public void aLotteryTicketOfZeroNeverWinsAndOfAHundredAlwaysWins()
	{
		// A thousand draws each: a chance of 0 never wins and a chance of 100 always wins.
		RandomLottery.LotteryTicket never = new RandomLottery.LotteryTicket { chance = 0 };
		RandomLottery.LotteryTicket always = new RandomLottery.LotteryTicket { chance = 100 };
		for (int i = 0; i < 1000; i++)
		{
			Assert.False(RandomLottery.raffle(never));
			Assert.True(RandomLottery.raffle(always));
		}
	}

	[Fact]
	public void aPitHazardKillsTheYetiUnlessAShieldTakesTheHit()
	{
		Play.start();
		Play.run();
		PitHazard shielded = hazardAtThePlayer();
		// With one shield the hit is absorbed, and the hazard turns into a trigger with its killed
		// gravity scale. The shield is used up after shieldTime.
		p.attributes.shields = 1;
		Play.wait(0.2f);
		Assert.False(p.attributes.dead);
		Assert.True(shielded.GetComponent<CircleCollider2D>().isTrigger && shielded.GetComponent<Rigidbody2D>().gravityScale == shielded.killedGravityScale);
		Play.wait(p.attributes.shieldTime + 0.5f);
		Assert.Equal(0, p.attributes.shields);
		// Without a shield the next hazard kills, and the game over shows the pit-hazard
		// description.
		hazardAtThePlayer();
		Play.wait(0.2f);
		Assert.True(p.attributes.dead);
		Assert.Equal(p.language.instance.gameOver.pitHazard.current, p.gameOver.gameOverDescription);
	}

	/// <summary>
	/// Spawns a pit hazard on the yeti with its goal height at the yeti's y, no trigger delay and a
	/// speed of 1000, so it strikes within the next short wait.
	/// </summary>
	static PitHazard hazardAtThePlayer()
	{
		GameObject go = UnityEngine.Object.Instantiate(p.endlessMode.currentTheme.pitHazardPrefab, p.player.transform.position, Quaternion.identity) as GameObject;
		PitHazard hazard = go.GetComponent<PitHazard>();
		hazard.goalHeight = p.player.transform.position.y;
		hazard.triggerTime = 0;
		hazard.speed = 1000;
		return hazard;
	}

	[Fact]
	public void noEnergyOnTheGroundKillsAfterAMomentAndShowsTheEnergyRules()
	{
		Play.start();
		Play.run();
		Play.wait(1);
		// With zero energy on the ground the yeti is still alive 0.2 s later and dead by 1.2 s,
		// and the energy-rules tutorial and the energy description are shown.
		p.attributes.energy = 0;
		Play.wait(0.2f);
		Assert.False(p.attributes.dead);
		Play.wait(1);
		Assert.True(p.attributes.dead);
		// The energy bar drains over drainTime (3 s), so after 1.2 s it is still about two thirds full.
		Assert.InRange(p.gameOverlay.fullSegment1Energy.fillAmount, 0.6f, 0.7f);
		Assert.True(p.attributes.diedFromEnergy);
		Assert.True(Play.on(p.tutorialManager.energyRules.UI_Object));
		Assert.Equal(p.language.instance.gameOver.energy, p.gameOver.gameOverDescription);
	}

	[Fact]
	public void releasingOverThePauseButtonDoesNotJump()
	{
		Play.start();
		Play.run();
		int energy = p.attributes.energy;
		Host.SetButton(Commands.FlingButton, true);
		Play.wait(0.5f);
		// Hovering over the pause button before release cancels the fling: no energy is spent and
		// no jump is counted.
		Commands.Run("hover on");
		Host.SetButton(Commands.FlingButton, false);
		Play.wait(1);
		Assert.Equal(energy, p.attributes.energy);
		Assert.Equal(0, p.attributes.stat_jumps);
	}

	[Fact]
	public void aSkippedAdRunsTheRefusalAndNotTheReward()
	{
		Play.start();
		bool rewarded = false, refused = false;
		// A skipped ad runs the refusal callback and not the reward.
		Advertisement.result = ShowResult.Skipped;
		p.promotionsManager.promote("ad_roulette", (PromoObject promo) => rewarded = true, () => refused = true);
		Play.wait(1);
		Play.click("a");
		Play.wait(1);
		Assert.False(rewarded);
		Assert.True(refused);
	}
}
