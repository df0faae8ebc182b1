/*
 * One prize box on a horizontal roulette strip. Each Update moves it left by the roulette's spin
 * velocity and decides whether it is now the box under the ticker. It scales toward or away from
 * the winner size, and once past the container's left edge it is recycled behind the last box with
 * a new prize set up. The roulette object holds the shared state: currentWinner, lastRouletteBox,
 * layers and scale settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteBox : MonoBehaviour {
  [System.NonSerialized]
    public RectTransform bodyRect;
  Roulette roulette;
  float halfSize;
  float spawnOffset;
  float tickerOffset;
  [System.NonSerialized]
    public float spinVelocity;
  [System.NonSerialized]
    public int updateIndex;
  public Image boxBackgroundImage;
  public Image iconImage;
  [System.NonSerialized]
    public PrizeManager.PrizeProperties prizeProperties;
  public Text descriptionText;
  float scaleDelta;

  void Awake() {
    roulette = Pipeline.instance.roulette;
    bodyRect = GetComponent<RectTransform>();
    halfSize = 0.5f * bodyRect.sizeDelta.x;
    // The spacing for a recycled box: the template box width plus its anchored x. A width of 200
    // and x of 20 put each recycled box 220 units after the last.
    spawnOffset = roulette.rouletteBoxRect.sizeDelta.x + roulette.rouletteBoxRect.anchoredPosition.x;
    tickerOffset = roulette.tickerRectTransform.localPosition.x;
  } // eo awake

  void Update() {

    // Unscaled time keeps the spin running while the game is paused, and the cap at
    // maximumDeltaTime prevents a large jump after a hitch.
    float dt = Mathf.Min( Time.unscaledDeltaTime, Time.maximumDeltaTime );
    spinVelocity = roulette.spinVelocity * dt;
    bodyRect.localPosition -= new Vector3( spinVelocity, 0f, 0f );

    // The right edge, assuming a centered pivot; the box is a candidate while this edge is still
    // right of the ticker.
    float front = bodyRect.localPosition.x + halfSize;
    if ( front > tickerOffset ) {
      // A box takes over if it lies left of the current winner or the winner's right edge has
      // already passed the ticker. The leftmost box still touching the ticker wins.
      if ( bodyRect.localPosition.x < roulette.currentWinner.bodyRect.localPosition.x || roulette.currentWinner.bodyRect.localPosition.x + halfSize < tickerOffset ) {
        roulette.currentWinner.transform.SetParent( roulette.boxesLayer );
        roulette.currentWinner.scaleDelta = 0f;
        // ^ Old last winner
        roulette.currentWinner = this;
        // v New winner
        bodyRect.transform.SetParent( roulette.winnerLayer );
        scaleDelta = 0f;
        roulette.tickClick();
      }
    }

    // Every box shares one timer. A non-winner whose timer is already past winnerScaleTime clamps
    // to scale 1, so only a just-dethroned box shrinks visibly.
    scaleDelta += dt;
    float t = scaleDelta / roulette.winnerScaleTime;
    if ( roulette.currentWinner == this ) {
      bodyRect.localScale = new Vector3( Mathf.SmoothStep( 1f, roulette.winnerScale.x, t ), Mathf.SmoothStep( 1f, roulette.winnerScale.y, t ), 1f );
    } else {
      bodyRect.localScale = new Vector3( Mathf.SmoothStep( roulette.winnerScale.x, 1f, t ), Mathf.SmoothStep( roulette.winnerScale.y, 1f, t ), 1f );
    }

    if ( front < roulette.containerRect.rect.xMin ) {
      // Reset back to back
      float backTarget = Mathf.Abs( roulette.lastRouletteBox.bodyRect.localPosition.x + spawnOffset );
      // One extra step is taken off the new position when the last box moved by a different amount
      // this frame or has a higher updateIndex, keeping the gap at spawnOffset.
      if ( !Mathf.Approximately( roulette.lastRouletteBox.spinVelocity, spinVelocity ) || updateIndex < roulette.lastRouletteBox.updateIndex ) {
        backTarget -= spinVelocity;
      }
      bodyRect.localPosition = new Vector3( backTarget, roulette.boxEndStartPoint.y, bodyRect.localPosition.z );

      roulette.lastRouletteBox = this;
      roulette.setupRouletteBox( this );
    }
  }
}
