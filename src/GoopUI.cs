/*
 * A goop or candy icon that flies from its spawn point to the UI target on each fixed step. It
 * follows a straight path that barely moves until late, plus a sideways arc that swells and fades
 * early, and it fades and shrinks as it goes. Awake takes target, canvas and camera from Pipeline.
 * When sizeToWorld is set, Awake and every FixedUpdate resize the image to the sprite's world size
 * in canvas units. On arrival, unless the player is dead, it adds candy, triggers the score bing
 * and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoopUI : MonoBehaviour {
  public Image image;
  public RectTransform target;
  public bool sizeToWorld;
  public bool relativeFlyArcAngle;

  [Range( 0, 1 )]
    public float collectArcIn = 0.25f;

  public float collectFlyTime = 0.55f;
  public float collectFlyArcAngle = -45f;
  public float collectFlyArcDistance = 150f;

  public float collectMinAlpha = 0.07f;

  public float collectLerpPower = 8f;
  public Vector2 sizeScalarRange = new Vector2( 1f, 0.5f );
  RectTransform myRect;
  RectTransform canvasRect;
  CameraManager cameraManager;

  float arcOut = 0.5f;
  [System.NonSerialized]
    public Vector2 startPos;

  float flyDelta;
  Vector3 originalScale;

  [System.NonSerialized]
    public int worthXp;

  void Awake() {
    myRect = gameObject.GetComponent<RectTransform>();
    if ( myRect == null ) {
      myRect = gameObject.AddComponent<RectTransform>();
    }
    // This overwrites any target assigned in the inspector with the UI manager's goop target.
    target = Pipeline.instance.uiManager.goopUI_Target;
    canvasRect = Pipeline.instance.uiManager.gameCanvasRect;
    cameraManager = Pipeline.instance.cameraManager;

    if ( sizeToWorld ) {
      // Canvas units per world unit times the sprite's world size. For example, a 1920-wide canvas
      // over a 19.2-unit world gives 100 per unit, and a 64 px sprite at 100 ppu (0.64 units)
      // becomes 64 wide.
      float width = canvasRect.rect.width / cameraManager.worldDimensions.x * ( image.sprite.textureRect.width / image.sprite.pixelsPerUnit );
      float height = canvasRect.rect.height / cameraManager.worldDimensions.y * ( image.sprite.textureRect.height / image.sprite.pixelsPerUnit );
      image.rectTransform.sizeDelta = new Vector2( width, height );
    }

    // This captures the authored scale, which sizeScalarRange multiplies during the flight.
    originalScale = new Vector3( myRect.localScale.x, myRect.localScale.y, myRect.localScale.z );
  } // eo awake

  void Start() {
    startPos = new Vector2( myRect.localPosition.x, myRect.localPosition.y );
  } // eo start

  /// <summary>
  /// Inside FixedUpdate, Time.deltaTime is the fixed timestep, so the flight time follows physics
  /// steps rather than frames.
  /// </summary>
  void FixedUpdate() {
    // Sizing
    if ( sizeToWorld ) {
      float width = canvasRect.rect.width / cameraManager.worldDimensions.x * ( image.sprite.textureRect.width / image.sprite.pixelsPerUnit );
      float height = canvasRect.rect.height / cameraManager.worldDimensions.y * ( image.sprite.textureRect.height / image.sprite.pixelsPerUnit );
      image.rectTransform.sizeDelta = new Vector2( width, height );
    }

    // Collect
    flyDelta += Time.deltaTime;

    // Not based at target's cached local position!
    float t = flyDelta / collectFlyTime;
    // Raising t to collectLerpPower makes the straight travel very late. With power 8 it has
    // covered about 0.4% of the distance at t = 0.5 and about 43% at t = 0.9.
    float tPow = Mathf.Pow( t, collectLerpPower );
    Vector2 straightFlyXY = new Vector2( Mathf.Lerp( startPos.x, target.localPosition.x, tPow ), Mathf.Lerp( startPos.y, target.localPosition.y, tPow ) );
    Vector2 arcFlyXY;

    if ( relativeFlyArcAngle ) {
      // With the defaults the arc peaks at 150 units at t = 0.25 and fades back to zero by t =
      // 0.75, so the early motion is mostly the arc.
      if ( t < collectArcIn ) {
        arcFlyXY = Util.angleToDirection( Util.angleBetween( startPos, target.localPosition ) + collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 0f, 1f, t / collectArcIn );
      } else {
        arcFlyXY = Util.angleToDirection( Util.angleBetween( startPos, target.localPosition ) + collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 1f, 0f, ( t - collectArcIn ) / arcOut );
      }
    } else {
      if ( t < collectArcIn ) {
        arcFlyXY = Util.angleToDirection( collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 0f, 1f, t / collectArcIn );
      } else {
        arcFlyXY = Util.angleToDirection( collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 1f, 0f, ( t - collectArcIn ) / arcOut );
      }
    }

    myRect.localPosition = new Vector2( straightFlyXY.x + arcFlyXY.x, straightFlyXY.y + arcFlyXY.y );
    image.color = new Color( image.color.r, image.color.g, image.color.b, Mathf.SmoothStep( 1f, collectMinAlpha, t ) );
    myRect.localScale = new Vector3( originalScale.x * Mathf.SmoothStep( sizeScalarRange.x, sizeScalarRange.y, t ), originalScale.y * Mathf.SmoothStep( sizeScalarRange.x, sizeScalarRange.y, t ), myRect.localScale.z );

    // While the player is dead, t keeps growing but Lerp and SmoothStep clamp, so the icon waits
    // at target, undestroyed, until this check passes.
    if ( t >= 1 && !Pipeline.instance.attributes.dead ) {

      Pipeline.instance.attributes.candy++;
      Pipeline.instance.attributes.candyCollected++;
      if ( Pipeline.instance.attributes.multiplierBoost ) {
        // The multiplier boost adds a second candy but does not add to candyCollected.
        Pipeline.instance.attributes.candy++;
      }
      Pipeline.instance.gameOverlay.scoreBing();
      Destroy( gameObject );
    }
  } // eo fixed update
}
