using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts each test from the stand-in's fresh world with a save folder of its own, through the example's own builder.
static class Play
{
	public static Pipeline p { get { return Pipeline.instance; } }
	public static Pipesession s { get { return Pipesession.instance; } }

	// A fresh world, up to the main menu after the splash.
	public static string start()
	{
		string folder = Path.Combine(Path.GetTempPath(), "jumper-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		// The store listener's controller is static in the game, so it outlives a world.
		foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(InAppPurchases).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Commands.Start(folder);
		Commands.wait(4);
		return folder;
	}

	// From the main menu into a run, past the charge-controls tutorial when it shows.
	public static void run()
	{
		Commands.click("play");
		Commands.wait(1.5f);
		if (p.tutorialManager.inUI)
		{
			Commands.click("tutorialOk");
			Commands.wait(1);
		}
	}

	public static void wait(float seconds) { Commands.wait(seconds); }

	public static bool click(string name) { return Commands.click(name); }

	public static bool on(GameObject ui) { return ui.activeInHierarchy; }

	public static int item(Inventory.ItemName name) { return s.inventory.get(name)._int; }

	// Kills the yeti by dropping it below the kill line, then runs until the game over screen has settled.
	public static void die()
	{
		p.player.transform.position = new Vector3(p.player.transform.position.x, p.player.grounding.verticalKill - 20, 0);
		wait(4);
	}
}
