/*
 * Makes a Text "pop" on demand. bing() restarts a bingTime-long ease that starts enlarged, with
 * font scaled by bingFontScaler, transform scaled by bingScaleScaler, and bingColor, and settles
 * back to the captured initial values. It can also play particles and a pitch-varied sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBing : MonoBehaviour
{
	public Text text;
	public ParticleSystem particles;
	public AudioSource audioSource;
	public Vector2 audioPitchRange = new Vector2(0.9f, 1.1f);
	[Range(0.0f, 1.0f)]
	public float audioRestartScalar = 0.3f;
	public float bingTime = 0.25f;
	public float bingFontScaler = 1.5f;
	public Vector2 bingScaleScaler = new Vector2(1.0f, 1.5f);
	public Color bingColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private int initialFontSize;
	private Vector2 initialScale;
	private Color initialColor;
	private float bingDelta;

	void Awake()
	{
		// Starting at bingTime leaves the animation idle until bing() resets it.
		bingDelta = bingTime;
		initialFontSize = text.fontSize;
		initialColor = new Color(text.color.r, text.color.g, text.color.b, text.color.a);
		initialScale = new Vector2(transform.localScale.x, transform.localScale.y);
	}

	void LateUpdate()
	{
		if (bingDelta < bingTime)
		{
			bingDelta += Time.unscaledDeltaTime;
			float scalar = bingDelta / bingTime;
			// The cast truncates. A base size of 20 with scaler 1.5 starts at 30 and eases down to
			// 20.
			text.fontSize = (int) Mathf.SmoothStep(initialFontSize * bingFontScaler, initialFontSize, scalar);
			text.color = new Color(Mathf.SmoothStep(bingColor.r, initialColor.r, scalar), Mathf.SmoothStep(bingColor.g, initialColor.g, scalar), Mathf.SmoothStep(bingColor.b, initialColor.b, scalar), Mathf.SmoothStep(bingColor.a, initialColor.a, scalar));
			transform.localScale = new Vector3(Mathf.SmoothStep(initialScale.x * bingScaleScaler.x, initialScale.x, scalar), Mathf.SmoothStep(initialScale.y * bingScaleScaler.y, initialScale.y, scalar), transform.localScale.z);
		}
	}

	/// <summary>
	/// Recaptures the rest state after the text or transform is changed elsewhere. Calling it
	/// mid-bing would capture the enlarged values as the new rest state.
	/// </summary>
	public void setup()
	{
		initialFontSize = text.fontSize;
		initialColor = new Color(text.color.r, text.color.g, text.color.b, text.color.a);
		initialScale = new Vector2(transform.localScale.x, transform.localScale.y);
	}

	public void bing(bool enableParticles = true, bool sound = true)
	{
		bingDelta = 0.0f;
		if (enableParticles && particles != null)
			particles.Play();
		if (sound && audioSource != null)
		{
			audioSource.pitch = Random.Range(audioPitchRange.x, audioPitchRange.y);
			// The sound restarts only if it hasn't played yet or is past the audioRestartScalar
			// fraction of the clip. With a 1 s clip and 0.3, rapid bings within 0.3 s of a restart
			// leave the current playback running.
			if (audioSource.time >= audioSource.clip.length * audioRestartScalar || audioSource.time <= 0.0f)
				audioSource.Play();
		}
	}

	public void setInitialColor(Color color)
	{
		initialColor = new Color(color.r, color.g, color.b, color.a);
	}
}
