/*
 * Builds and drives a level platform whose collider hangs down from a fixed top edge by an amount
 * tied to the camera height offset, and dresses it with six tiled sprite children. Awake registers
 * the platform with endlessMode's list and creates the children. FixedUpdate calls fixate()
 * whenever the collider size differs from the size fixate last set, which includes the first step
 * for any nonzero collider. fixate() caches the original height, y and lift endpoints once, then
 * resizes the collider, repositions the body and lays out the sprites. After that, lifts shuttle
 * between two points with pauses, and collapsible platforms that are stood on wait, fall and
 * destroy themselves below the screen.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Platform : MonoBehaviour
{
	public enum PlatformType { Static, Lift, Collapsible }
	public PlatformType type = PlatformType.Static;

	public BoxCollider2D boxCollider; 

	public Sprite centerSprite;
	public Sprite sideSprite;
	public Sprite topSprite;
	public Sprite topEdgeSprite;
	/// <summary>
	/// Insets in world units for each sprite piece; fixate shows how each axis is applied.
	/// </summary>
	public Vector2 centerOffset;
	public Vector2 sideOffset;
	public Vector2 topOffset;
	public Vector2 topEdgeOffset;
	public bool topEdgeIsLeft = true;
	public bool topEdgeOnTop = true;

	public AudioSource moveAudioSource;
	/// <summary>
	/// Pitch range, x as minimum and y as maximum, picked at random each time the move sound
	/// starts.
	/// </summary>
	public Vector2 movePitchRange = new Vector2( 0.75f, 1 );
	public float moveMaxVolume = 0.5f;
	/// <summary>
	/// Seconds a collapsing platform's sound takes to fade once below yBottomAnchor; with a sound
	/// source, the object is not destroyed before this has passed.
	/// </summary>
	public float offScreenVolumeFadeOutTime = 8;

	private GameObject centerObject;
	private GameObject leftSideObject;
	private GameObject rightSideObject;
	private GameObject topObject;
	private GameObject topLeftObject;
	private GameObject topRightObject;

	/// <summary>
	/// Collider height and body y from the first fixate call; later resizes are computed from
	/// these, so they do not stack.
	/// </summary>
	[System.NonSerialized]
	public float cacheHeight;
	[System.NonSerialized]
	public float cacheY_Pos;
	/// <summary>
	/// Size fixate last set; it starts at zero, so the first FixedUpdate builds the platform.
	/// </summary>
	private Vector2 cacheColliderSize;
	private bool cached = false;

	private Camera gameCamera;
	private PlayerController player;

	private float volumeFadeOutDelta = 0;

	[System.NonSerialized]
	public LiftProperties liftProperties = new LiftProperties();
	/// <summary>
	/// Lift state. travelDelta runs from 0 toward travelTime on each leg, and stopping marks the
	/// stopTime pause at each end. fixate rewrites the y of positionA and positionB from their
	/// cached copies.
	/// </summary>
	public class LiftProperties
	{
		public Vector3 positionA;
		public Vector3 positionB;
		public float travelTime = 2.5f;
		public float stopTime = 0.3f;
		public bool aimForA = false;
		public bool stopping = false;
		public float travelDelta = 0;
		public float stoppingDelta = 0;

		public Vector3 cachePositionA;
		public Vector3 cachePositionB;
	}

	[System.NonSerialized]
	public CollapseProperties collapseProperties = new CollapseProperties();
	/// <summary>
	/// Collapse state: triggered is set by standing on the platform, triggerDelta counts the delay,
	/// and traveledDistance is how far it has fallen.
	/// </summary>
	public class CollapseProperties
	{
		public bool triggered = false;
		public float triggerDelta = 0;
		public float traveledDistance = 0;
		public float triggerTime = 2;
		public float speed = 1;
		public Shaker triggerShaker = new Shaker();
		public Shaker collapseShaker = new Shaker();
	}

	void Awake()
	{
		// Registered so endlessMode can reach every live platform; OnDestroy removes it again.
		Pipeline.instance.endlessMode.platforms.Add( this );

		gameCamera = Pipeline.instance.gameCamera;
		player = Pipeline.instance.player;

		// Each child gets a TiledSpriteRenderer with the shared default sprite material; fixate
		// sizes and places them.
		centerObject = new GameObject( "Center" );
		centerObject.transform.SetParent( gameObject.transform, false );
		TiledSpriteRenderer tiledRenderer = centerObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;

		leftSideObject = new GameObject( "Left Side" );
		leftSideObject.transform.SetParent( gameObject.transform, false );
		tiledRenderer = leftSideObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;

		rightSideObject = new GameObject( "Right Side" );
		rightSideObject.transform.SetParent( gameObject.transform, false );
		tiledRenderer = rightSideObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;

		topObject = new GameObject( "Top" );
		topObject.transform.SetParent( gameObject.transform, false );
		tiledRenderer = topObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;

		topLeftObject = new GameObject( "Top Left" );
		topLeftObject.transform.SetParent( gameObject.transform, false );
		tiledRenderer = topLeftObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;

		topRightObject = new GameObject( "Top Right" );
		topRightObject.transform.SetParent( gameObject.transform, false );
		tiledRenderer = topRightObject.AddComponent<TiledSpriteRenderer>();
		tiledRenderer.sharedMaterial = Pipeline.instance.spritesDefault;
	}

	void OnDestroy()
	{
		// Skipped when the Pipeline is already gone.
		if( Pipeline.instance != null )
		{
			Pipeline.instance.endlessMode.platforms.Remove( this );
		}
	}

	void FixedUpdate()
	{
		// fixate records the size it sets, so its own resize does not trigger it again.
		if( boxCollider.size != cacheColliderSize )
		{
			fixate();
		}

		if( type == PlatformType.Lift )
		{
			if( !liftProperties.stopping )
			{
				// ratio is the leg's progress. SmoothStep clamps it to 0..1, so after travelTime
				// the lift sits on the endpoint, which the equality tests below look for.
				liftProperties.travelDelta += Time.deltaTime;
				float ratio = liftProperties.travelDelta / liftProperties.travelTime;

				if( liftProperties.aimForA )
				{
					transform.position = new Vector3( Mathf.SmoothStep( liftProperties.positionB.x, liftProperties.positionA.x, ratio ), Mathf.SmoothStep( liftProperties.positionB.y, liftProperties.positionA.y, ratio ), transform.position.z );
				}
				else
				{
					transform.position = new Vector3( Mathf.SmoothStep( liftProperties.positionA.x, liftProperties.positionB.x, ratio ), Mathf.SmoothStep( liftProperties.positionA.y, liftProperties.positionB.y, ratio ), transform.position.z );
				}

				if( liftProperties.aimForA )
				{
					if( new Vector2( transform.position.x, transform.position.y ) == new Vector2( liftProperties.positionA.x, liftProperties.positionA.y ) )
					{
						liftProperties.aimForA = false;
						liftProperties.travelDelta = 0;
						liftProperties.stopping = true;
					}
				}
				else
				{
					if( new Vector2( transform.position.x, transform.position.y ) == new Vector2( liftProperties.positionB.x, liftProperties.positionB.y ) )
					{
						liftProperties.aimForA = true;
						liftProperties.travelDelta = 0;
						liftProperties.stopping = true;
					}
				}

				if( moveAudioSource != null )
				{
					// Volume rises over the first quarter of the leg and falls over the last,
					// keeping its last value in between. E.g. ratio 0.125 with moveMaxVolume 0.5
					// gives SmoothStep(0, 0.5, 0.5) = 0.25.
					if( ratio < 0.25f )
					{
						moveAudioSource.volume = Mathf.SmoothStep( 0, moveMaxVolume, ratio / 0.25f );
					}
					else if( ratio >= 0.75f )
					{
						moveAudioSource.volume = Mathf.SmoothStep( moveMaxVolume, 0, ( ratio - 0.75f ) / 0.25f );
					}
				}
			}
			else
			{
				// Pause at an endpoint; the move sound restarts with a new random pitch as the
				// next leg begins.
				liftProperties.stoppingDelta += Time.deltaTime;
				if( liftProperties.stoppingDelta >= liftProperties.stopTime )
				{
					liftProperties.stoppingDelta = 0;
					liftProperties.stopping = false;

					if( moveAudioSource != null )
					{
						moveAudioSource.pitch = Random.Range( movePitchRange.x, movePitchRange.y );
						moveAudioSource.Play();
					}
				}
			}
		}
		else if( type == PlatformType.Collapsible )
		{
			if( collapseProperties.triggered )
			{
				// Delay after being stood on; the move sound starts once, on the step the delay
				// runs out.
				if( collapseProperties.triggerDelta < collapseProperties.triggerTime )
				{
					collapseProperties.triggerDelta += Time.deltaTime;

					if( collapseProperties.triggerDelta >= collapseProperties.triggerTime )
					{
						if( moveAudioSource != null )
						{
							moveAudioSource.pitch = Random.Range( movePitchRange.x, movePitchRange.y );
							moveAudioSource.Play();
						}
					}
				}
				else
				{
					collapseProperties.traveledDistance += collapseProperties.speed * Time.deltaTime;

					// Same y as fixate gives, minus the fall so far, so the top edge drops by
					// traveledDistance.
					transform.position = new Vector3( transform.position.x, cacheY_Pos - ( boxCollider.size.y - cacheHeight ) * 0.5f - collapseProperties.traveledDistance, transform.position.z );

					// Top edge below the game camera's bottom screen edge shifted by verticalKill.
					// With a sound source, destruction also waits for the fade to finish.
					if( transform.position.y + boxCollider.size.y * 0.5f < gameCamera.ScreenToWorldPoint( Vector3.zero ).y + player.grounding.verticalKill )
					{
						if( moveAudioSource != null )
						{
							if( volumeFadeOutDelta >= offScreenVolumeFadeOutTime )
							{
								Destroy( gameObject );
							}
						}
						else
						{
							Destroy( gameObject );
						}
					}
				}

				// Runs whenever triggered, even during the delay. Once the top edge is at or below
				// yBottomAnchor, the volume eases to 0 over offScreenVolumeFadeOutTime.
				if( moveAudioSource != null )
				{
					if( transform.position.y + boxCollider.size.y * 0.5f <= Pipeline.instance.cameraManager.yBottomAnchor )
					{
						volumeFadeOutDelta += Time.deltaTime;
						moveAudioSource.volume = Mathf.SmoothStep( moveMaxVolume, 0, volumeFadeOutDelta / offScreenVolumeFadeOutTime );
					}
				}
			}
		}
	}

	void OnCollisionStay2D( Collision2D collision )
	{
		// Triggers only if the contact is the player and the player's grounding reports this
		// platform as its ground; touching alone is not enough.
		if( collision.gameObject == player.gameObject && player.grounding.groundObject == gameObject && type == PlatformType.Collapsible )
		{
			if( !collapseProperties.triggered )
			{
				collapseProperties.triggered = true;
			}
		}
	}

	public void fixate()
	{
		// Cached once, so the base values are never overwritten by ones fixate itself produced.
		if( !cached )
		{
			cached = true;
			cacheHeight = boxCollider.size.y;
			cacheY_Pos = transform.position.y;

			liftProperties.cachePositionA = new Vector3( liftProperties.positionA.x, liftProperties.positionA.y, liftProperties.positionA.z );
			liftProperties.cachePositionB = new Vector3( liftProperties.positionB.x, liftProperties.positionB.y, liftProperties.positionB.z );
		}
		if( type == PlatformType.Lift )
		{
			// extraHeight = 0.5 - heightOffset. E.g. heightOffset -3 and cacheHeight 1 give
			// extraHeight 3.5 and a collider 4.5 high.
			float extraHeight = -1 * ( Pipeline.instance.cameraManager.heightOffset - 0.5f );
			boxCollider.size = new Vector2( boxCollider.size.x, cacheHeight + extraHeight );

			// Endpoints hold the body centre half a collider height below the cached y, so the
			// cached y marks where the top edge lands.
			float diff = boxCollider.size.y * 0.5f;

			liftProperties.positionA = new Vector3( liftProperties.positionA.x, liftProperties.cachePositionA.y - diff, liftProperties.positionA.z );
			liftProperties.positionB = new Vector3( liftProperties.positionB.x, liftProperties.cachePositionB.y - diff, liftProperties.positionB.z );

			// Places the lift at its current progress so that a resize mid-leg does not make it
			// jump.
			float ratio = liftProperties.travelDelta / liftProperties.travelTime;

			if( liftProperties.aimForA )
			{
				transform.position = new Vector3( Mathf.SmoothStep( liftProperties.positionB.x, liftProperties.positionA.x, ratio ), Mathf.SmoothStep( liftProperties.positionB.y, liftProperties.positionA.y, ratio ), transform.position.z );
			}
			else
			{
				transform.position = new Vector3( Mathf.SmoothStep( liftProperties.positionA.x, liftProperties.positionB.x, ratio ), Mathf.SmoothStep( liftProperties.positionA.y, liftProperties.positionB.y, ratio ), transform.position.z );
			}
		}
		else if( type == PlatformType.Collapsible )
		{
			float extraHeight = -1 * ( Pipeline.instance.cameraManager.heightOffset - 0.5f );
			boxCollider.size = new Vector2( boxCollider.size.x, cacheHeight + extraHeight );

			// (size.y - cacheHeight) * 0.5 is half of extraHeight, as for static platforms, plus
			// the fall so far.
			transform.position = new Vector3( transform.position.x, cacheY_Pos - ( boxCollider.size.y - cacheHeight ) * 0.5f - collapseProperties.traveledDistance, transform.position.z );
		}
		else
		{
			float extraHeight = -1 * ( Pipeline.instance.cameraManager.heightOffset - 0.5f );
			boxCollider.size = new Vector2( boxCollider.size.x, cacheHeight + extraHeight );

			// Moving down by half the added height keeps the top edge at cacheY_Pos + cacheHeight
			// / 2, so the collider grows downward only; extraHeight 3.5 moves the centre down
			// 1.75.
			transform.position = new Vector3( transform.position.x, cacheY_Pos - extraHeight * 0.5f, transform.position.z );
		}

		// Layout treats the collider's transform position as its centre. The centre fill is
		// trimmed by centerOffset.x on each side and by centerOffset.y at the top, then shifted
		// down by half of that, so its bottom stays on the collider's bottom.
		TiledSpriteRenderer renderer = centerObject.GetComponent<TiledSpriteRenderer>();
		renderer.SetTiling( new Vector2( boxCollider.size.x - centerOffset.x * 2, boxCollider.size.y - centerOffset.y ), centerSprite, SpriteAlignment.Center );

		centerObject.transform.position = new Vector3( centerObject.transform.position.x, boxCollider.transform.position.y - centerOffset.y * 0.5f, centerObject.transform.position.z );

		renderer = leftSideObject.GetComponent<TiledSpriteRenderer>();
		// Side columns are one sprite wide, trimmed at the top like the centre, inset by
		// sideOffset.x from each collider side, at z -1.
		renderer.SetTiling( new Vector2( sideSprite.rect.width / sideSprite.pixelsPerUnit, boxCollider.size.y - sideOffset.y ), sideSprite, SpriteAlignment.TopLeft );
		leftSideObject.transform.position = new Vector3( boxCollider.transform.position.x - boxCollider.size.x * 0.5f + renderer.size.x * 0.5f + sideOffset.x, boxCollider.transform.position.y - sideOffset.y * 0.5f, -1 );

		renderer = rightSideObject.GetComponent<TiledSpriteRenderer>();
		renderer.SetTiling( new Vector2( sideSprite.rect.width / sideSprite.pixelsPerUnit, boxCollider.size.y - sideOffset.y ), sideSprite, SpriteAlignment.TopRight );
		rightSideObject.transform.position = new Vector3( boxCollider.transform.position.x + boxCollider.size.x * 0.5f - renderer.size.x * 0.5f - sideOffset.x, boxCollider.transform.position.y - sideOffset.y * 0.5f, -1 );

		renderer = topObject.GetComponent<TiledSpriteRenderer>();
		// Whole top tiles nearest the collider width, at least 1. E.g. width 5 and tile width 2
		// give RoundToInt(2.5) = 2 (round half to even), so with topOffset.x 0 the strip is scaled
		// by 5 / 4 = 1.25.
		int multiple = Mathf.Max( 1, Mathf.RoundToInt( boxCollider.size.x / ( topSprite.rect.width / topSprite.pixelsPerUnit ) ) );
		renderer.SetTiling( new Vector2( multiple * ( topSprite.rect.width / topSprite.pixelsPerUnit ), topSprite.rect.height / topSprite.pixelsPerUnit ), topSprite, SpriteAlignment.TopLeft );
		// topEdgeOnTop puts the strip at z -2 or -4, on either side of the corner pieces at -3.
		topObject.transform.position = new Vector3( boxCollider.transform.position.x, boxCollider.transform.position.y + boxCollider.size.y * 0.5f - renderer.size.y * 0.5f - topOffset.y, topEdgeOnTop ? -2 : -4 );
		topObject.transform.localScale = new Vector3( ( boxCollider.size.x + topOffset.x * 2 ) / renderer.size.x, topObject.transform.localScale.y, topObject.transform.localScale.z );

		renderer = topLeftObject.GetComponent<TiledSpriteRenderer>();
		// One piece sits at each top corner, inset by topEdgeOffset. topEdgeIsLeft picks which of
		// the pair is mirrored, so one sprite serves both corners.
		renderer.SetTiling( new Vector2( topEdgeSprite.rect.width / topEdgeSprite.pixelsPerUnit, topEdgeSprite.rect.height / topEdgeSprite.pixelsPerUnit ), topEdgeSprite, SpriteAlignment.TopLeft );
		topLeftObject.transform.position = new Vector3( boxCollider.transform.position.x - boxCollider.size.x * 0.5f + renderer.size.x * 0.5f + topEdgeOffset.x, boxCollider.transform.position.y + boxCollider.size.y * 0.5f - renderer.size.y * 0.5f - topEdgeOffset.y, -3 );
		renderer.flipHorizontal = !topEdgeIsLeft;

		renderer = topRightObject.GetComponent<TiledSpriteRenderer>();
		renderer.SetTiling( new Vector2( topEdgeSprite.rect.width / topEdgeSprite.pixelsPerUnit, topEdgeSprite.rect.height / topEdgeSprite.pixelsPerUnit ), topEdgeSprite, SpriteAlignment.TopLeft );
		topRightObject.transform.position = new Vector3( boxCollider.transform.position.x + boxCollider.size.x * 0.5f - renderer.size.x * 0.5f - topEdgeOffset.x, boxCollider.transform.position.y + boxCollider.size.y * 0.5f - renderer.size.y * 0.5f - topEdgeOffset.y, -3 );
		renderer.flipHorizontal = topEdgeIsLeft;

		// Recorded so FixedUpdate can tell when the collider has been resized from elsewhere.
		cacheColliderSize = new Vector2( boxCollider.size.x, boxCollider.size.y );
	}
}
