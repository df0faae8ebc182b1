/*
 * Pulses the object's local x and y scale between the xScales and yScales pairs. Each axis eases
 * one way over cycleTime and then reverses. Y starts half a cycle in and heading down while x
 * heads up, so the two axes move out of phase.
 */
using UnityEngine;

public class SpriteSquishy : MonoBehaviour
{
	public Vector2 xScales = new Vector2(0.98f, 1.02f);
	public Vector2 yScales = new Vector2(0.98f, 1.02f);
	public float cycleTime = 0.65f;
	public bool useUnscaledTime = true;
	private Vector2 cycleDelta;
	private bool xUp = true;
	private bool yUp = false;

	void Awake()
	{
		cycleDelta = new Vector2(0.0f, cycleTime * 0.5f);
	}

	void LateUpdate()
	{
		float deltaTime = useUnscaledTime ? Mathf.Min(Time.fixedDeltaTime, Time.unscaledDeltaTime) : Time.deltaTime;
		cycleDelta.x += deltaTime;
		cycleDelta.y += deltaTime;
		if (cycleDelta.x > cycleTime)
		{
			cycleDelta.x -= cycleTime;
			xUp = !xUp;
		}
		if (cycleDelta.y > cycleTime)
		{
			cycleDelta.y -= cycleTime;
			yUp = !yUp;
		}
		transform.localScale = new Vector3(Mathf.SmoothStep(xUp ? xScales.x : xScales.y, xUp ? xScales.y : xScales.x, cycleDelta.x / cycleTime), Mathf.SmoothStep(yUp ? yScales.x : yScales.y, yUp ? yScales.y : yScales.x, cycleDelta.y / cycleTime), transform.localScale.z);
	}
}
