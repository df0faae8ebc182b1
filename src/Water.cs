using UnityEngine;

public class Water : MonoBehaviour
{
	public float rotationRadius = 10.0f;
	public float rotationsPerSecond = 1.0f;
	public bool startRandomAngle = true;
	private float angle;

	void Awake()
	{
		if (startRandomAngle)
			angle = Random.Range(0.0f, 360.0f);
	}

	void LateUpdate()
	{
		angle = Util.clampAngle(angle + rotationsPerSecond * 360.0f * Time.deltaTime);
		Vector2 direction = Util.angleToDirection(angle) * rotationRadius;
		// The offset is added to world position but written to local position, so the result
		// depends on the parent transform.
		transform.localPosition = new Vector3(transform.position.x + direction.x, transform.position.y + direction.y, transform.localPosition.z);
	}
}
