/*
 * Pulls nearby collectibles toward the player and collects them. While a Goop sits inside this
 * trigger, it is either collected, once its edge comes within 70% of the player's collider radius,
 * or nudged a fraction of the remaining gap each physics step. Collecting adds energy, advances
 * the combo, scales xp by the shared multiplier, and spawns bonus effects plus a floating xp label
 * on the game canvas. Nothing happens once the player is dead.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float minStrength = 0.2f;
	public float maxSpeed = 0.4f;
	public GameObject plus2BonusPrefab;
	public GameObject plus3BonusPrefab;
	public GameObject pointsPrefab;
	public CircleCollider2D circleCollider;
	private CircleCollider2D characterControllerCollider;
	private Attributes playerAttributes;
	private GameOverlay gameOverlay;
	private PlayerController player;
	private UserInterfaceManager uiManager;
	private EndlessMode endlessMode;

	void Awake()
	{
		circleCollider = GetComponent<CircleCollider2D>();
		characterControllerCollider = Pipeline.instance.player.GetComponent<CircleCollider2D>();
		playerAttributes = Pipeline.instance.attributes;
		gameOverlay = Pipeline.instance.gameOverlay;
		player = Pipeline.instance.player;
		uiManager = Pipeline.instance.uiManager;
		endlessMode = Pipeline.instance.endlessMode;
	}

	/// <summary>
	/// Catches goops that spawn or arrive already close enough, so they are collected on the first
	/// contact instead of waiting for a stay callback.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider)
	{
		if (playerAttributes.dead)
			return;
		Goop goop = collider.GetComponent<Goop>();
		if (goop != null)
		{
			// Z is zeroed on both points so depth differences between layers don't count toward
			// the distance.
			float distance = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, 0.0f), new Vector3(collider.gameObject.transform.position.x, collider.gameObject.transform.position.y, 0.0f));
			// Uses the larger of the goop's x and y scale, so a goop scaled (1, 2) with radius 0.5
			// counts as radius 1.
			float scaledRadius = collider.gameObject.GetComponent<CircleCollider2D>().radius * Mathf.Max(collider.gameObject.transform.localScale.x, collider.gameObject.transform.localScale.y);
			if (distance - scaledRadius <= characterControllerCollider.radius * 0.7f && !playerAttributes.dead)
				collect(goop);
		}
	}

	void OnTriggerStay2D(Collider2D collider)
	{
		if (playerAttributes.dead)
			return;
		Goop goop = collider.GetComponent<Goop>();
		if (goop != null)
		{
			float distance = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, 0.0f), new Vector3(collider.gameObject.transform.position.x, collider.gameObject.transform.position.y, 0.0f));
			float scaledRadius = collider.gameObject.GetComponent<CircleCollider2D>().radius * Mathf.Max(collider.gameObject.transform.localScale.x, collider.gameObject.transform.localScale.y);
			if (distance - scaledRadius <= characterControllerCollider.radius * 0.7f)
			{
				if (!playerAttributes.dead)
					collect(goop);
			}
			else
			{
				// Strength rises as the goop nears the magnet and never drops below minStrength.
				// For example, with magnet radius 2, goop radius 0.5 and distance 1, strength is 1
				// - 1/2.5 = 0.6.
				float strength = Mathf.Max(minStrength, 1.0f - distance / (circleCollider.radius + scaledRadius));
				Vector3 currPos = collider.gameObject.transform.position;
				// SmoothStep of 0.6 gives 0.648 of the gap. After maxSpeed 0.4 is applied, the
				// goop moves about 0.26 of the remaining gap this step, keeping its own z.
				Vector3 currDir = new Vector3(Mathf.SmoothStep(currPos.x, transform.position.x, strength), Mathf.SmoothStep(currPos.y, transform.position.y, strength), currPos.z) - currPos;
				collider.gameObject.transform.position += currDir * maxSpeed;
			}
		}
	}

	/// <summary>
	/// Energy is capped at maxEnergy. The xp bonus depends on the position within the current
	/// combo. With goop.xp 1 and multiplier 3: the first goop gives 3 and raises the multiplier to
	/// 4, or 5 with multiplierBoost. A second goop then gives (1+1)*4 = 8, and any later goop gives
	/// (1+2)*4 = 12.
	/// </summary>
	private void collect(Goop goop)
	{
		playerAttributes.energy = Mathf.Min(playerAttributes.energy + 1, playerAttributes.maxEnergy);
		playerAttributes.goopCombo += 1;
		player.grounding.resetMultiplier = false;
		player.grounding.resetMultiplierDelta = 0.0f;
		int xp = goop.xp;
		// Only the first goop of a combo raises the multiplier. Later goops just spend it with a
		// larger base.
		if (playerAttributes.goopCombo == 1)
		{
			xp = xp * playerAttributes.multiplier;
			if (playerAttributes.multiplierBoost)
				playerAttributes.multiplier += 2;
			else
				playerAttributes.multiplier += 1;
			gameOverlay.prevCombo = playerAttributes.multiplier;
		}
		else if (playerAttributes.goopCombo == 2)
		{
			xp = (xp + 1) * playerAttributes.multiplier;
			GameObject plus2Bonus = Instantiate(plus2BonusPrefab, player.transform.position, Quaternion.identity) as GameObject;
			plus2Bonus.transform.SetParent(endlessMode.entitiesLayer.transform, false);
		}
		else if (playerAttributes.goopCombo >= 3)
		{
			xp = (xp + 2) * playerAttributes.multiplier;
			GameObject plus3Bonus = Instantiate(plus3BonusPrefab, player.transform.position, Quaternion.identity) as GameObject;
			plus3Bonus.transform.SetParent(endlessMode.entitiesLayer.transform, false);
		}

		// Viewport coordinates run 0..1 and are scaled to the canvas rect, so (0.5, 0.25) on an
		// 800x600 canvas becomes (400, 150). SetParent with false then keeps that value as the
		// local position under gameWorldUI_Transform.
		Vector3 goopScreenPoint = Pipeline.instance.gameCamera.WorldToViewportPoint(goop.sprite.transform.position);
		Vector3 goopCanvasPoint = new Vector3(goopScreenPoint.x * uiManager.gameCanvasRect.rect.width, goopScreenPoint.y * uiManager.gameCanvasRect.rect.height, goopScreenPoint.z);
		GameObject goopUI = Instantiate(uiManager.goopUI_Prefab, goopCanvasPoint, Quaternion.identity) as GameObject;
		goopUI.transform.SetParent(uiManager.gameWorldUI_Transform, false);
		goopUI.GetComponent<GoopUI>().worthXp = xp;
		Destroy(goop.gameObject);
		Pipeline.instance.soundManager.playSound("collectCandy", 0, -4.0f, 0.0f);
	}
}
