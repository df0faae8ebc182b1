/*
 * Tracks the player's run stats and applies timed boosts from the inventory every frame. Outside
 * UI mode, Update advances an elapsed-time counter per boost. It compares each counter with the
 * item's granted duration to derive remaining seconds and active flags, and from those sets max
 * energy, magnet radius and base multiplier. Awake resets the run state and is called again by
 * UserInterfaceManager.startGame.
 */
using UnityEngine;
using System;

public class Attributes : MonoBehaviour
{
	public int energy =3;
	public int maxEnergy = 3;
	public int shields;
	public int maxShield = 1;
	
	public float magnetRadius = 1.8f;
	public float maxMagnetRadius = 4f;
	
	public int multiplier = 1;
	public int candy;
	public int candyCollected;
	
	public float shieldTime = 2;
	
	public bool dead;
	public int goopCombo;
	
	public bool energyBoost;
	public bool magnetBoost;
	public bool multiplierBoost;
	public bool shieldBoost;

	[NonSerialized]
	public float shieldDelta;
	[NonSerialized]
	public bool triggerShield;
	
	Inventory inventory;
	PlayerController player;
	bool shieldsApplied = false;
	InputManager inputManager;
	
	[NonSerialized]
	public TimeSpan magnetTimeSpan = TimeSpan.Zero;
	[NonSerialized]
	public TimeSpan energyTimeSpan = TimeSpan.Zero;
	[NonSerialized]
	public TimeSpan multiplierTimeSpan= TimeSpan.Zero;

	public int baseMultiplier = 1;

	public int stat_jumps = 0;

	[NonSerialized]
	public int magnetExpireSec;

	[NonSerialized]
	public int energyExpireSec;

	[NonSerialized]
	public int multiplierExpireSec;

	public int secondsThresholdExpireWarning = 120; //2 minutes
	
	[NonSerialized]
	public bool diedFromEnergy;

	public void Awake()
	{
		inventory = Pipesession.instance.inventory;
		player = Pipeline.instance.player;
		inputManager = Pipeline.instance.inputManager;
		
		// Update runs first so that maxEnergy and baseMultiplier reflect current boosts before
		// energy and multiplier are copied from them.
		Update();
		dead = false;
		goopCombo = 0;
		energy = maxEnergy;
		multiplier = baseMultiplier;
		
	}

	public void Update()
	{
		if (!inputManager.inUI)
		{
			// Converts deltaTime to ticks, e.g. 0.016 s × 10,000,000 ticks per second gives
			// 160,000 ticks.
			TimeSpan ts = new TimeSpan((long)(TimeSpan.TicksPerSecond * Time.deltaTime));
			
			// Elapsed time grows only while it is below the item's duration, so it stops at most
			// one frame past it.
			if (inventory.get(Inventory.ItemName.SuperMagnet)._date > magnetTimeSpan)
			{
				magnetTimeSpan += ts;
			}
			if (inventory.get(Inventory.ItemName.ExtraEnergy)._date > energyTimeSpan)
			{
				energyTimeSpan += ts;
			}
			if (inventory.get(Inventory.ItemName.MultiplierBooster)._date > multiplierTimeSpan)
			{
				multiplierTimeSpan += ts;
			}
		}


		// Remaining seconds are truncated and floored at 0, e.g. 300 s granted and 120.5 s elapsed
		// gives 179.
		magnetExpireSec = Mathf.Max(0, (int)(inventory.get(Inventory.ItemName.SuperMagnet)._date.TotalSeconds - magnetTimeSpan.TotalSeconds));
		energyExpireSec = Mathf.Max(0, (int)(inventory.get(Inventory.ItemName.ExtraEnergy)._date.TotalSeconds - energyTimeSpan.TotalSeconds));
		multiplierExpireSec =  Mathf.Max(0, (int)(inventory.get(Inventory.ItemName.MultiplierBooster)._date.TotalSeconds - multiplierTimeSpan.TotalSeconds));

		magnetBoost = inventory.get(Inventory.ItemName.SuperMagnet)._date > magnetTimeSpan;
		energyBoost = inventory.get(Inventory.ItemName.ExtraEnergy)._date > energyTimeSpan;
		multiplierBoost = inventory.get(Inventory.ItemName.MultiplierBooster)._date > multiplierTimeSpan;
		shieldBoost = shields > 0;
		
		// Awake never resets shieldsApplied, so this fires once per component, and shields becomes
		// maxShield whatever the item count is.
		if (inventory.get(Inventory.ItemName.ShieldProtection)._int > 0 && !shieldsApplied)
		{
			shieldsApplied = true;
			shields = maxShield;
		}
		
		// These branches overwrite the inspector values of maxEnergy and baseMultiplier every
		// frame.
		if (energyBoost)
		{
			maxEnergy = 3;
		}
		else
		{
			maxEnergy = 1;
		}
		
		if (magnetBoost)
		{
			player.magnet.circleCollider.radius = maxMagnetRadius;
		}
		else
		{
			player.magnet.circleCollider.radius = magnetRadius;
		}
		
		if (multiplierBoost)
		{
			baseMultiplier = 2;
		}
		else
		{
			baseMultiplier = 1;
		}
		
		// Once triggerShield is set, shieldDelta counts scaled seconds up to shieldTime, e.g. 2;
		// then one shield is removed and the timer resets.
		if (triggerShield && shieldDelta < shieldTime)
		{
			shieldDelta += Time.deltaTime;
		}
		else if (triggerShield && shieldDelta >= shieldTime)
		{
			triggerShield = false;
			shieldDelta = 0;
			shields = Mathf.Max(0, shields-=1);
		}
	}
	
}
