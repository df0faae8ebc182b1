/*
 * Poses a jointed character by blending its live transforms toward one of four cached key poses
 * (upright, crouching, gliding, landing) and swiping the eye material between two textures. Each
 * group flattens its thirteen part transforms into a fixed index order, so all groups line up
 * index by index. A caller drives update() with a state and a 0..1 ratio. When the state changes,
 * the current live pose and eye value are snapshotted as the blend's start, so transitions
 * continue smoothly from wherever the previous one stopped.
 */
using UnityEngine;

public class YetiAnimation : MonoBehaviour
{
	public enum AnimationState { ToCrouching, ToGliding, ToLanding, ToUpright };
	/// <summary>
	/// Holds one complete pose as thirteen named transforms. The flat arrays aren't serialized and
	/// must be built with createList() before any blending.
	/// </summary>
	[System.Serializable]
	public class TransformGroup
	{
		public Transform stomach;
		public Transform head;
		public Transform eyes;
		public Transform leftArm;
		public Transform leftHand;
		public Transform rightArm;
		public Transform rightHand;
		public Transform leftLeg;
		public Transform leftShin;
		public Transform leftFoot;
		public Transform rightLeg;
		public Transform rightShin;
		public Transform rightFoot;
		[System.NonSerialized]
		public Transform[] list;
		[System.NonSerialized]
		public SpriteRenderer[] spriteRendererList;

		/// <summary>
		/// The index order here is the contract every other group and every loop relies on, so all
		/// groups must keep it identical.
		/// </summary>
		public void createList()
		{
			list = new Transform[13];
			list[00] = stomach;
			list[01] = head;
			list[02] = eyes;
			list[03] = leftArm;
			list[04] = leftHand;
			list[05] = rightArm;
			list[06] = rightHand;
			list[07] = leftLeg;
			list[08] = leftShin;
			list[09] = leftFoot;
			list[10] = rightLeg;
			list[11] = rightShin;
			list[12] = rightFoot;
		}

		/// <summary>
		/// Needs createList() to have run first. Every part is expected to carry a SpriteRenderer.
		/// </summary>
		public void createSpriteRendererList()
		{
			spriteRendererList = new SpriteRenderer[list.Length];
			for (int i = 0; i < list.Length; i++)
			{
				spriteRendererList[i] = list[i].GetComponent<SpriteRenderer>();
			}
		}

		/// <summary>
		/// Copies local position and rotation part by part, which requires both groups to have
		/// built lists in the same order.
		/// </summary>
		public void copyTransform(TransformGroup tg)
		{
			for (int i = 0; i < list.Length; i++)
			{
				list[i].localPosition = new Vector3(tg.list[i].localPosition.x, tg.list[i].localPosition.y, tg.list[i].localPosition.z);
				list[i].localEulerAngles = new Vector3(tg.list[i].localEulerAngles.x, tg.list[i].localEulerAngles.y, tg.list[i].localEulerAngles.z);
			}
		}
	}
	public TransformGroup yeti;
	public TransformGroup uprightCache;
	public TransformGroup crouchingCache;
	public TransformGroup glidingCache;
	public TransformGroup landingCache;
	/// <summary>
	/// Snapshot of the live pose at the last state change, used as the start of the current blend.
	/// </summary>
	public TransformGroup prevTransformGroupCache;
	public Material eyeMaterial;
	public SpriteRenderer eyeSprite;
	private PlayerController player;
	private AnimationState currentState = AnimationState.ToUpright;
	private float animationDelta;
	/// <summary>
	/// Eye swipe value at the last state change, the start point for the eye blend.
	/// </summary>
	private float prevEyeSwipe = 1.0f;
	private int tex2swipeId;

	void Awake()
	{
		player = Pipeline.instance.player;
		yeti.createList();
		yeti.createSpriteRendererList();
		uprightCache.createList();
		crouchingCache.createList();
		glidingCache.createList();
		landingCache.createList();
		prevTransformGroupCache.createList();
		eyeMaterial.SetFloat("_ShineSwipe", 0.0f);
		eyeMaterial.SetFloat("_ShineThickness", 0.0f);
		eyeMaterial.SetFloat("_ShineBrightness", 0.0f);
		tex2swipeId = Shader.PropertyToID("_Tex2Swipe");
		eyeMaterial.SetFloat(tex2swipeId, 1.0f);
		// Seeds the snapshot with the upright pose so the first blend starts from upright.
		prevTransformGroupCache.copyTransform(uprightCache);
	}

	/// <summary>
	/// On a state change, forcing ratio to 0 makes this frame render exactly the snapshot.
	/// Resetting the player's animation and blink timers restarts their timing for the new state.
	/// </summary>
	public void update(AnimationState animationState, float ratio)
	{
		if (currentState != animationState)
		{
			currentState = animationState;
			player.animations.delta = 0.0f;
			ratio = 0.0f;
			prevTransformGroupCache.copyTransform(yeti);
			prevEyeSwipe = eyeMaterial.GetFloat(tex2swipeId);
			player.animations.blinkDelayDelta = 0.0f;
			player.animations.blinkDelta = 0.0f;
			player.animations.blinkUp = false;
		}
		switch (animationState)
		{
			case AnimationState.ToCrouching:
				applySmoothStep(yeti.list, prevTransformGroupCache.list, crouchingCache.list, ratio);
				// Crouching and landing ease the eye swipe to 0, while gliding and upright ease it
				// to 1.
				eyeMaterial.SetFloat(tex2swipeId, Mathf.SmoothStep(prevEyeSwipe, 0.0f, ratio));
				break;
			case AnimationState.ToGliding:
				applySmoothStep(yeti.list, prevTransformGroupCache.list, glidingCache.list, ratio);
				eyeMaterial.SetFloat(tex2swipeId, Mathf.SmoothStep(prevEyeSwipe, 1.0f, ratio));
				break;
			case AnimationState.ToLanding:
				applySmoothStep(yeti.list, prevTransformGroupCache.list, landingCache.list, ratio);
				eyeMaterial.SetFloat(tex2swipeId, Mathf.SmoothStep(prevEyeSwipe, 0.0f, ratio));
				break;
			case AnimationState.ToUpright:
				applySmoothStep(yeti.list, prevTransformGroupCache.list, uprightCache.list, ratio);
				eyeMaterial.SetFloat(tex2swipeId, Mathf.SmoothStep(prevEyeSwipe, 1.0f, ratio));
				break;
		}
	}

	public void blink(float ratio, bool up)
	{
		// Blinking eases the eye swipe from 0 to 1 when up, or from 1 to 0 otherwise.
		eyeMaterial.SetFloat(tex2swipeId, Mathf.SmoothStep(up ? 0.0f : 1.0f, up ? 1.0f : 0.0f, ratio));
	}

	public void setSpriteRendererColor(Color color)
	{
		for (int i = 0; i < yeti.spriteRendererList.Length; i++)
		{
			yeti.spriteRendererList[i].color = color;
		}
		eyeSprite.color = color;
	}

	private void applySmoothStep(Transform[] actorGroup, Transform[] beginGroup, Transform[] endGroup, float ratio)
	{
		// Positions use SmoothStep on ratio directly. Rotations use LerpAngle on the pre-smoothed
		// ratio, so both share the same easing. LerpAngle takes the shorter way around, so 350 to
		// 10 degrees passes through 0, not 180. Z position is left unchanged.
		float angleRatio = Mathf.SmoothStep(0.0f, 1.0f, ratio);
		for (int i = 0; i < beginGroup.Length; i++)
		{
			actorGroup[i].transform.localPosition = new Vector3(Mathf.SmoothStep(beginGroup[i].transform.localPosition.x, endGroup[i].transform.localPosition.x, ratio), Mathf.SmoothStep(beginGroup[i].transform.localPosition.y, endGroup[i].transform.localPosition.y, ratio), actorGroup[i].transform.localPosition.z);
			actorGroup[i].transform.localRotation = Quaternion.Euler(new Vector3(Mathf.LerpAngle(beginGroup[i].transform.localEulerAngles.x, endGroup[i].transform.localEulerAngles.x, angleRatio), Mathf.LerpAngle(beginGroup[i].transform.localEulerAngles.y, endGroup[i].transform.localEulerAngles.y, angleRatio), Mathf.LerpAngle(beginGroup[i].transform.localEulerAngles.z, endGroup[i].transform.localEulerAngles.z, angleRatio)));
		}
	}
}
