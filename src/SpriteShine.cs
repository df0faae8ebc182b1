/*
 * Gives a UI Image or SpriteRenderer its own copy of the spriteUtil material, then repeatedly
 * sweeps its _ShineSwipe value from 0 to 1. Each cycle waits delayTime, eases the swipe over
 * swipeTime, and resets both timers.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteShine : MonoBehaviour
{
	public Image image;
	public SpriteRenderer spriteRenderer;
	public float shineThickness = 0.25f;
	public float shineBrightness = 0.5f;
	public float swipeTime = 1.0f;
	public float delayTime = 3.0f;
	public Vector2 randomStartDelayRange = new Vector2(0.0f, 3.0f);
	public bool useUnscaledTime = true;
	private Material mat;
	private float swipeDelta;
	private float delayDelta;
	private int swipeId;

	void Awake ()
	{
		mat = new Material(Pipeline.instance.spriteUtil);
		mat.SetFloat("_ShineSwipe", 0.0f);
		mat.SetFloat("_ShineThickness", shineThickness);
		mat.SetFloat("_ShineBrightness", shineBrightness);
		swipeId = Shader.PropertyToID("_ShineSwipe");
		// Starting partway through the wait staggers instances. A head start of 2 with delayTime 3
		// shines after 1 second, and a value at or above delayTime shines at once.
		delayDelta = Random.Range(randomStartDelayRange.x, randomStartDelayRange.y);
		if (image != null)
			image.material = mat;
		if (spriteRenderer != null)
			spriteRenderer.material = mat;
	}

	void Update ()
	{
		// Unscaled time keeps the shine running when Time.timeScale is zero. The cap at
		// fixedDeltaTime stops a long frame from jumping far through the swipe.
		float deltaTime = useUnscaledTime ? Mathf.Min(Time.fixedDeltaTime, Time.unscaledDeltaTime) : Time.deltaTime;
		if (delayDelta < delayTime)
			delayDelta += deltaTime;
		else
		{
			swipeDelta += deltaTime;
			mat.SetFloat(swipeId, Mathf.SmoothStep(0.0f, 1.0f, swipeDelta / swipeTime));
			if (swipeDelta > swipeTime)
			{
				delayDelta = 0.0f;
				swipeDelta = 0.0f;
			}
		}
		if (image != null)
		{
			image.enabled = false;
			image.enabled = true;
		}
	}
}
