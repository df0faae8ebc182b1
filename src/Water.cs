/*
 * Moves the object around a circle of rotationRadius centred on its starting local position. It
 * advances an angle by rotationsPerSecond full turns per second through Util helpers, optionally
 * starting at a random angle.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
	public float rotationRadius = 10.0f;
	public float rotationsPerSecond = 1.0f;
	public bool startRandomAngle = true;
	private float angle;
	private Vector3 startPosition;

	void Awake()
	{
		startPosition = transform.localPosition;
		if (startRandomAngle)
			angle = Random.Range(0.0f, 360.0f);
	}

	void LateUpdate()
	{
		angle = Util.clampAngle(angle + rotationsPerSecond * 360.0f * Time.deltaTime);
		Vector2 direction = Util.angleToDirection(angle) * rotationRadius;
		// Circles the local position it started from.
		transform.localPosition = new Vector3(startPosition.x + direction.x, startPosition.y + direction.y, transform.localPosition.z);
	}
}
