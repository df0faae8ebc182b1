/*
 * Bobs and tilts a collectible's sprite child while leaving the root in place. Two independent
 * timers each drive a SmoothStep: one moves local y between -heightRange and heightRange, the
 * other moves local z rotation between -wobbleAngle and wobbleAngle. Each reverses direction
 * whenever its timer passes its period. Random starting offsets keep instances out of step, and xp
 * is what Magnet awards on collection.
 */
using UnityEngine;

public class Goop : MonoBehaviour
{
	public SpriteRenderer sprite;
	public int xp = 1;
	public float heightRange = 0.25f;
	public float heightOscillationTime = 1.0f;
	public float wobbleAngle = 15.0f;
	public float wobbleOscillationTime = 1.0f;
	private bool heightUp = true;
	private bool wobbleLeft = true;
	private Transform spriteTransform;
	private float heightDelta;
	private float wobbleDelta;

	void Awake()
	{
		spriteTransform = sprite.gameObject.transform;
		heightDelta = Random.Range(0.0f, heightOscillationTime);
		wobbleDelta = Random.Range(0.0f, wobbleOscillationTime);
	}

	void FixedUpdate()
	{
		heightDelta += Time.deltaTime;
		wobbleDelta += Time.deltaTime;
		if (heightUp)
			spriteTransform.localPosition = new Vector3(spriteTransform.localPosition.x, Mathf.SmoothStep(-heightRange, heightRange, heightDelta / heightOscillationTime), spriteTransform.localPosition.z);
		else if (!heightUp)
			spriteTransform.localPosition = new Vector3(spriteTransform.localPosition.x, Mathf.SmoothStep(heightRange, -heightRange, heightDelta / heightOscillationTime), spriteTransform.localPosition.z);
		if (wobbleLeft)
			spriteTransform.localEulerAngles = new Vector3(spriteTransform.localEulerAngles.x, spriteTransform.localEulerAngles.y, Mathf.SmoothStep(-wobbleAngle, wobbleAngle, wobbleDelta / wobbleOscillationTime));
		else if (!wobbleLeft)
			spriteTransform.localEulerAngles = new Vector3(spriteTransform.localEulerAngles.x, spriteTransform.localEulerAngles.y, Mathf.SmoothStep(wobbleAngle, -wobbleAngle, wobbleDelta / wobbleOscillationTime));
		// Subtracting the period instead of zeroing keeps the overshoot. For example, a
		// heightDelta of 1.02 with a period of 1.0 becomes 0.02, so the next half-cycle starts
		// that far in.
		if (heightDelta >= heightOscillationTime)
		{
			heightDelta -= heightOscillationTime;
			heightUp = !heightUp;
		}
		if (wobbleDelta >= wobbleOscillationTime)
		{
			wobbleDelta -= wobbleOscillationTime;
			wobbleLeft = !wobbleLeft;
		}
	}
}
