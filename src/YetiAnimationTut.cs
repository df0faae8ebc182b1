/*
 * Loops a tutorial demo of the charge-and-release gesture on a YetiAnimation using unscaled time.
 * Force charges at the player's fling rate up to a random target fraction while the cursor shows
 * pressing. The pose then eases upright with the normal cursor, holds for a random delay, and
 * restarts with fresh random targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class YetiAnimationTut : MonoBehaviour
{
	public YetiAnimation animModule;
	public Vector2 crouchChargeRange = new Vector2(0.25f, 1.0f);
	public Vector2 delayRechargeTimeRange = new Vector2(0.6f, 1.0f);
	public Sprite cursorNormal;
	public Sprite cursorPressing;
	public Image cursorIcon;
	private float crouchingRatioTarget;
	private float crouchingForce;
	private float uprightTime;
	private float uprightDelta;
	private float delayTime;
	private float delayDelta;
	private PlayerController.FlingJump flingJump;

	void Awake()
	{
		PlayerController player = Pipeline.instance.player;
		uprightTime = player.animations.crouchToUprightTime;
		crouchingRatioTarget = Random.Range(crouchChargeRange.x, crouchChargeRange.y);
		crouchingForce = player.flingJump.initialForce;
		flingJump = player.flingJump;
		delayTime = Random.Range(delayRechargeTimeRange.x, delayRechargeTimeRange.y);
	}

	void Update()
	{
		crouchingForce += flingJump.forcePerSecond * Time.unscaledDeltaTime;
		crouchingForce = Mathf.Min(crouchingForce, flingJump.maxForce);
		// This converts force into a 0..1 charge fraction capped at the target. With initial force
		// 2, max 10 and current force 6, the ratio is 0.5.
		float ratio = Mathf.Min(crouchingRatioTarget, Mathf.Max(0.0f, ((crouchingForce - flingJump.initialForce) / (flingJump.maxForce - flingJump.initialForce))));
		if (ratio >= crouchingRatioTarget)
		{
			uprightDelta += Time.unscaledDeltaTime;
			// Once the upright ease has finished, update() is no longer called, so the last pose
			// holds through the delay.
			if (uprightDelta >= uprightTime)
			{
				delayDelta += Time.unscaledDeltaTime;
				if (delayDelta >= delayTime)
				{
					// Resetting force and timers together starts the next demo cycle from an
					// uncharged crouch.
					crouchingRatioTarget = Random.Range(crouchChargeRange.x, crouchChargeRange.y);
					delayTime = Random.Range(delayRechargeTimeRange.x, delayRechargeTimeRange.y);
					crouchingForce = flingJump.initialForce;
					uprightDelta = 0.0f;
					delayDelta = 0.0f;
				}
			}
			else
			{
				animModule.update(YetiAnimation.AnimationState.ToUpright, uprightDelta / uprightTime);
				cursorIcon.sprite = cursorNormal;
			}
		}
		else
		{
			animModule.update(YetiAnimation.AnimationState.ToCrouching, ratio);
			cursorIcon.sprite = cursorPressing;
		}
	}
}
