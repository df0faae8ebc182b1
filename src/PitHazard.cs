/*
 * Moves a hazard in a repeating cycle between a low point that follows the player's kill line and
 * a fixed goalHeight, until kill() knocks it away. Each FixedUpdate recomputes the low end from
 * player.grounding.verticalKill plus the camera height offset. It waits triggerTime at the bottom,
 * rises through Util.easeOut, then falls straight back through Util.easeIn. Around the top it
 * turns the sprite between 0 and 180 degrees. Once kill() hands the body to physics, FixedUpdate
 * only flashes the brightness of the hazard's own material, which Awake creates and OnDestroy
 * destroys.
 */
using UnityEngine;

public class PitHazard : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer spriteRenderer2;
	public GameObject spriteObject;

	public ParticleSystem particles;

	public AudioSource audioSource;
	public AudioSource shootUpAudioSource;
	public AudioSource shootDownAudioSource;
	[Tooltip( "Play sound when the hazard is within this much difference of the audioListener Y position" )]
	public float heightOffsetPlay = 4;

	/// <summary>
	/// Units of travel per second; ratioHeight grows by this, so one leg lasts heightDelta / speed
	/// seconds.
	/// </summary>
	public float speed = 1;
	public float goalHeight = 10;
	/// <summary>
	/// Length of travel, at the end of the rise and at the start of the fall, over which the sprite
	/// rotates.
	/// </summary>
	public float swingOffset = 2;
	public float triggerTime = 2;
	public float killedMaxBrightness = 0.8f;
	public float killedInTime = 1;
	public float killedOutTime = 1;
	public Vector2 killedVelocity = new Vector2( 10, 50 );
	public float killedGravityScale = 9;

	/// <summary>
	/// Distance covered on the current leg in world units, reset to 0 at each turn.
	/// </summary>
	private float ratioHeight = 0;

	/// <summary>
	/// Seconds waited at the bottom; it only counts while up and is cleared at the top.
	/// </summary>
	private float triggerDelta = 0;

	private PlayerController player;
	private CameraManager cameraManager;

	private bool killed = false;
	private float killedInDelta;
	private float killedOutDelta;

	private Material material;
	private int materialBrightnessId;
	private Rigidbody2D rigidBody;
	private CircleCollider2D circleCollider;

	private bool up = true;

	/// <summary>
	/// Set at each turn so the next leg's shoot sound plays once, when the hazard crosses
	/// cameraManager.yBottomAnchor. The bottom flag starts false, so the first rise after Awake
	/// plays no shoot-up sound.
	/// </summary>
	private bool resetSound_bottom = false;
	private bool resetSound_Top = false;

	void Awake()
	{
		player = Pipeline.instance.player;
		cameraManager = Pipeline.instance.cameraManager;

		rigidBody = GetComponent<Rigidbody2D>();
		circleCollider = GetComponent<CircleCollider2D>();

		// A copy of the shared sprite material, so brightness set here changes only this hazard's
		// one or two renderers.
		material = new Material( Pipeline.instance.spriteUtil );

		material.SetFloat( "_ShineSwipe", 0 );
		material.SetFloat( "_ShineThickness", 0 );
		material.SetFloat( "_ShineBrightness", 0 );

		materialBrightnessId = Shader.PropertyToID( "_Brightness" );

		spriteRenderer.material = material;
		if( spriteRenderer2 != null )
		{
			spriteRenderer2.material = material;
		}
	}

	void OnDestroy()
	{
		// The private copy goes with the hazard.
		Destroy( material );
	}

	void FixedUpdate()
	{
		if( Pipeline.instance.player.attributes.dead )
		{
			// Only stops emitting; the movement below keeps running.
			particles.enableEmission = false;
		}

		if( killed )
		{
			// Brightness goes from 0 to killedMaxBrightness over killedInTime, then back to 0 over
			// killedOutTime, then is left alone.
			if( killedInDelta < killedInTime )
			{
				killedInDelta += Time.deltaTime;
				material.SetFloat( materialBrightnessId, Mathf.SmoothStep( 0, killedMaxBrightness, killedInDelta / killedInTime ) );
			}
			else if( killedOutDelta < killedOutTime )
			{
				killedOutDelta += Time.deltaTime;
				material.SetFloat( materialBrightnessId, Mathf.SmoothStep( killedMaxBrightness, 0, killedOutDelta / killedOutTime ) );
			}
		}
		else
		{
			// Recomputed every step, so the low end follows the kill line. E.g. verticalKill -5,
			// heightOffset 1 and goalHeight 10 give deathHeight -4 and heightDelta 14, a 14 second
			// leg at speed 1.
			float deathHeight = player.grounding.verticalKill + cameraManager.heightOffset;
			float heightDelta = Mathf.Abs( goalHeight - deathHeight );

			if( !audioSource.isPlaying )
			{
				// Starts the loop only when near the listener's height; nothing here stops it when
				// the hazard moves away.
				if( Mathf.Abs( transform.position.y - Pipeline.instance.audioListener.transform.position.y ) <= heightOffsetPlay )
				{
					audioSource.Play();
				}
			}

			if( up )
			{
				triggerDelta += Time.deltaTime;

				if( triggerDelta >= triggerTime )
				{
					ratioHeight += speed * Time.deltaTime;

					float height = Util.easeOut( deathHeight, goalHeight, ratioHeight / heightDelta );

					transform.position = new Vector3( transform.position.x, height, transform.position.z );

					// Last swingOffset units of the rise: tilt by Util.easeIn from 0 to 90. With
					// heightDelta 14 and swingOffset 2 this starts at ratioHeight 12.
					if( ratioHeight >= heightDelta - swingOffset )
					{
						spriteObject.transform.eulerAngles = new Vector3( 0, 0, Util.easeIn( 0, 90, ( ratioHeight - ( heightDelta - swingOffset ) ) / swingOffset ) );
					}
					else
					{
						spriteObject.transform.eulerAngles = Vector3.zero;
					}

					// Top reached; the fall begins on the next step with no wait.
					if( ratioHeight >= heightDelta )
					{
						triggerDelta = 0;
						ratioHeight = 0;
						up = false;

						resetSound_Top = true;
					}

					if( resetSound_bottom )
					{
						if( transform.position.y >= Pipeline.instance.cameraManager.yBottomAnchor )
						{
							resetSound_bottom = false;
							if( shootUpAudioSource != null )
							{
								shootUpAudioSource.Play();
							}
						}
					}
				}
				else
				{
					// Held on the kill line until triggerTime has passed.
					transform.position = new Vector3( transform.position.x, deathHeight, transform.position.z );
				}
			}
			else
			{
				ratioHeight += speed * Time.deltaTime;

				float height = Util.easeIn( goalHeight, deathHeight, ratioHeight / heightDelta );

				transform.position = new Vector3( transform.position.x, height, transform.position.z );

				// First swingOffset units of the fall continue the turn from 90 toward 180, after
				// which it is held at 180.
				if( ratioHeight < swingOffset )
				{
					spriteObject.transform.eulerAngles = new Vector3( 0, 0, Util.easeOut( 90, 180, ratioHeight / swingOffset ) );
				}
				else
				{
					spriteObject.transform.eulerAngles = new Vector3( 0, 0, 180 );
				}

				// Bottom reached; triggerDelta was cleared at the top, so the next rise waits
				// triggerTime again.
				if( ratioHeight >= heightDelta )
				{
					ratioHeight = 0;
					up = true;

					resetSound_bottom = true;
				}

				if( resetSound_Top )
				{
					if( transform.position.y <= Pipeline.instance.cameraManager.yBottomAnchor )
					{
						resetSound_Top = false;
						if( shootDownAudioSource != null )
						{
							shootDownAudioSource.Play();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the horizontal speed, adds killedVelocity.y to the vertical speed, and makes the
	/// body dynamic with a trigger collider so it falls without colliding. From then on,
	/// FixedUpdate no longer moves it.
	/// </summary>
	public void kill()
	{
		killed = true;

		rigidBody.velocity = new Vector2( killedVelocity.x, rigidBody.velocity.y + killedVelocity.y );
		rigidBody.gravityScale = killedGravityScale;
		rigidBody.isKinematic = false;
		circleCollider.isTrigger = true;
	}
}
