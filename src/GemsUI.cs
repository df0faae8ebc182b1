/*
 * A collectible gem icon that first pops in with a small overshoot while drifting randomly, then
 * waits, then flies along an arc to target. When it arrives it adds one to the gem display balance
 * and destroys itself. Awake randomises every timing, size, tint, angle and scale, and sets the
 * scale to zero. Start and the scale-up phase keep startPos current, and the flight reads startPos
 * each frame. The timeline is scaleUpTime, then flyDelayTime, then collectFlyTime, all measured
 * with Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime ).
 */
using UnityEngine;
using UnityEngine.UI;

public class GemsUI : MonoBehaviour {
  public Image image;
  public RectTransform target;
  public bool relativeFlyArcAngle;

  /// <summary>
  /// Fraction of the flight at which the sideways arc peaks. It then shrinks to zero over a further
  /// arcOut (0.5) of the flight, so with 0.45 the arc is gone by t = 0.95.
  /// </summary>
  [Range( 0, 1 )]
    public float collectArcIn = 0.45f;

  public Vector2 collectFlyTimeRange = new Vector2( 0.3f, 0.5f );
  public float collectFlyArcAngle = 45f;
  public float collectFlyArcDistance = 5f;

  public float collectMinAlpha = 0.25f;

  public Vector2 flyDelayTimeRange = new Vector2( 0.45f, 0.7f );
  /// <summary>
  /// Unlike the other ranges this is not random: x is the scale multiplier at the start of the
  /// flight and y at its end, eased by SmoothStep over t.
  /// </summary>
  public Vector2 flySizeScalarRange = new Vector2( 1f, 0.5f );
  public Vector2 scaleUpTimeRange = new Vector2( 0.2f, 0.3f );

  public Vector2 sizeDeltaRange = new Vector2( 50, 75 );
  public Vector2 colorRange = new Vector2( 230, 255 );
  public Vector2 angleRange = new Vector2( 0, 360 );
  public Vector2 spawnScaleRange = new Vector2( 0.7f, 1f );
  public Vector2 scaleUpJitterSpeed = new Vector2( -10, 10 );
  RectTransform myRect;
  /// <summary>
  /// Share of the flight used to shrink the arc after collectArcIn; it is kept separate from
  /// collectArcIn, so the two need not add up to 1.
  /// </summary>
  float arcOut = 0.5f;
  [System.NonSerialized]
    public Vector2 startPos;
  float flyDelayTime = 1f;
  float scaleUpTime = 1f;
  float collectFlyTime = 1f;
  float flyDelta, flyDelayDelta;
  Vector3 originalScale;
  float scaleUpDelta;

  [System.NonSerialized]
    public int worthXp;

  void Awake() {
    myRect = gameObject.GetComponent<RectTransform>();
    if ( myRect == null ) {
      myRect = gameObject.AddComponent<RectTransform>();
    }
    // One random factor is used for both x and y, so the gem keeps its aspect, and z is left as
    // authored.
    float scaler = Random.Range( spawnScaleRange.x, spawnScaleRange.y );
    originalScale = new Vector3( scaler, scaler, myRect.localScale.z );
    // The gem starts invisible at zero scale, and Update grows it from here toward originalScale.
    myRect.localScale = new Vector3( 0, 0, myRect.localScale.z );

    flyDelayTime = Random.Range( flyDelayTimeRange.x, flyDelayTimeRange.y );
    scaleUpTime = Random.Range( scaleUpTimeRange.x, scaleUpTimeRange.y );
    collectFlyTime = Random.Range( collectFlyTimeRange.x, collectFlyTimeRange.y );

    float delta = Random.Range( sizeDeltaRange.x, sizeDeltaRange.y );
    myRect.sizeDelta = new Vector2( delta, delta );
    myRect.localEulerAngles = new Vector3( 0, 0, Random.Range( angleRange.x, angleRange.y ) );

    if ( image != null ) {
      float i = Random.Range( colorRange.x, colorRange.y );
      // Random.Range gives values like 230 to 255 and Color channels are 0 to 1, so the value is
      // scaled to the channel for a slight shade.
      image.color = new Color( i / 255f, i / 255f, i / 255f, 1f );
    }
  } // eo awake

  void Start() {
    startPos = new Vector2( myRect.localPosition.x, myRect.localPosition.y );
  } // eo start

  void Update() {

    // Using the larger of unscaled and scaled delta keeps the animation running while timeScale is
    // 0, and lets it speed up when timeScale is above 1.
    scaleUpDelta += Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime );
    if ( scaleUpDelta < scaleUpTime ) {
      // In
      if ( scaleUpDelta < ( scaleUpTime * 0.6f ) ) {

        // The first 60% of scaleUpTime eases from 0 to 1.3 times originalScale and the last 40%
        // settles from 1.3 to 1. For example, with scaleUpTime 0.25 the overshoot peaks after 0.15
        // s and settles 0.1 s later.
        float delta = scaleUpDelta / ( scaleUpTime * 0.6f );
        myRect.localScale = new Vector3( originalScale.x * Mathf.SmoothStep( 0f, 1.3f, delta ), originalScale.y * Mathf.SmoothStep( 0f, 1.3f, delta ), myRect.localScale.z );

      } else {

        float delta = ( scaleUpDelta - ( scaleUpTime * 0.6f ) ) / ( scaleUpTime * 0.4f );
        myRect.localScale = new Vector3( originalScale.x * Mathf.SmoothStep( 1.3f, 1f, delta ), originalScale.y * Mathf.SmoothStep( 1.3f, 1f, delta ), myRect.localScale.z );

      }

      // A fresh random velocity in scaleUpJitterSpeed is drawn for each axis on every frame, so
      // with the default ±10 the gem wanders by at most 10 units a second per axis.
      myRect.localPosition += new Vector3( Random.Range( scaleUpJitterSpeed.x, scaleUpJitterSpeed.y ) * Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime ), Random.Range( scaleUpJitterSpeed.x, scaleUpJitterSpeed.y ) * Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime ), 0f );

      // startPos follows the jittered position, so the flight starts from wherever the pop-in left
      // the gem.
      startPos = new Vector2( myRect.localPosition.x, myRect.localPosition.y );

    } else {
      // The flight only begins once flyDelayDelta reaches flyDelayTime; until then the gem sits
      // still at full scale.
      flyDelayDelta += Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime );
      if ( flyDelayDelta >= flyDelayTime ) {
        // Collect
        flyDelta += Mathf.Max( Time.unscaledDeltaTime, Time.deltaTime );

        // Not based at target's cached local position!
        float t = flyDelta / collectFlyTime;
        // SmoothStep clamps t to 0..1, so the straight path eases in and out and ends exactly on
        // target's current local position.
        Vector2 straightFlyXY = new Vector2( Mathf.SmoothStep( startPos.x, target.localPosition.x, t ), Mathf.SmoothStep( startPos.y, target.localPosition.y, t ) );
        Vector2 arcFlyXY;

        if ( relativeFlyArcAngle ) {
          if ( t < collectArcIn ) {
            // The arc direction is the start-to-target angle from Util.angleBetween plus
            // collectFlyArcAngle, so the bulge turns with the flight direction. It grows to
            // collectFlyArcDistance by collectArcIn.
            arcFlyXY = Util.angleToDirection( Util.angleBetween( startPos, target.localPosition ) + collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 0f, 1f, t / collectArcIn );
          } else {
            arcFlyXY = Util.angleToDirection( Util.angleBetween( startPos, target.localPosition ) + collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 1f, 0f, ( t - collectArcIn ) / arcOut );
          }
        } else {
          if ( t < collectArcIn ) {
            // The arc direction is the fixed collectFlyArcAngle whatever the flight direction. At
            // t = 0.7 with the defaults, (0.7 − 0.45) / 0.5 = 0.5, so the offset is half of
            // collectFlyArcDistance, 2.5.
            arcFlyXY = Util.angleToDirection( collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 0f, 1f, t / collectArcIn );
          } else {
            arcFlyXY = Util.angleToDirection( collectFlyArcAngle ) * collectFlyArcDistance * Mathf.SmoothStep( 1f, 0f, ( t - collectArcIn ) / arcOut );
          }
        }

        myRect.localPosition = new Vector2( straightFlyXY.x + arcFlyXY.x, straightFlyXY.y + arcFlyXY.y );
        // Alpha fades from 1 to collectMinAlpha over the flight while the tint set in Awake is
        // kept.
        image.color = new Color( image.color.r, image.color.g, image.color.b, Mathf.SmoothStep( 1f, collectMinAlpha, t ) );
        myRect.localScale = new Vector3( originalScale.x * Mathf.SmoothStep( flySizeScalarRange.x, flySizeScalarRange.y, t ), originalScale.y * Mathf.SmoothStep( flySizeScalarRange.x, flySizeScalarRange.y, t ), myRect.localScale.z );

        // At t ≥ 1 the arc is already zero and the position equals target, so the gem is removed
        // from its final spot.
        if ( t >= 1 ) {

          Pipeline.instance.gems.gemsDisplayBalance++;
          // The display balance is always raised, but the counter only bings while it has not
          // passed the career's stored gem count.
          if ( Pipeline.instance.gems.gemsDisplayBalance <= (int) Pipesession.instance.career.gems.Value ) {
            Pipeline.instance.gems.gemsBalanceTextBing.bing();
          }

          Destroy( gameObject );
        }
      }
    }
  } // eo update
}
