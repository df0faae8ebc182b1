/*
 * A plain serializable helper that yields a Perlin-noise shake offset on each shake() call,
 * optionally fading to zero over decayTime. reset() picks new random noise positions and restarts
 * the decay.
 */
using UnityEngine;

[System.Serializable]
public class Shaker {
  public float decayTime;
  float xPan, yPan;
  float decayDelta;
  public Vector2 ampitude = new Vector2( 0.15f, 0.15f );
  public float speed = 5;

  public Shaker() {
    ampitude = new Vector2( 0.15f, 0.15f );
    speed = 5f;
    decayTime = 0f;
  }

  /// <summary>
  /// This copies only the settings; the noise positions and decay progress of the copy start from
  /// zero.
  /// </summary>
  public Shaker( Shaker copy ) {
    ampitude = new Vector2( copy.ampitude.x, copy.ampitude.y );
    speed = copy.speed;
    decayTime = copy.decayTime;
  }

  public Vector2 shake() {

    xPan += Time.deltaTime * speed / 1f;
    yPan += Time.deltaTime * speed / 1f;
    float scalar = 1f;
    if ( decayTime > 0f ) {
      decayDelta += Time.deltaTime;
      // SmoothStep clamps, so once decayDelta passes decayTime the shake stays at zero until
      // reset(). A decayTime of 0 means it never decays.
      scalar = Mathf.SmoothStep( 1f, 0f, decayDelta / decayTime );
    }

    // x samples noise along y = 0 and y along x = 0, so the axes differ. Perlin values are near
    // 0..1, so the offset is mostly non-negative, up to the amplitude.
    return new Vector2( Mathf.PerlinNoise( xPan, 0f ) * ampitude.x * scalar, Mathf.PerlinNoise( 0f, yPan ) * ampitude.y * scalar );
  } // eo shake

  public void reset() {
    decayDelta = 0;
    xPan = Random.Range( 0f, 1f );
    yPan = Random.Range( 0f, 1f );
  }
}
