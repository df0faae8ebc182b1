/*
 * A reusable "bing" pulse for a UI image. Calling bing() restarts a short animation that
 * LateUpdate eases from a tinted, enlarged state back to the image's original color and scale. It
 * can also play particles and a sound with a random pitch. Awake records the original color and
 * scale, and sets bingDelta to bingTime so nothing animates until the first call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageBing : MonoBehaviour {
  public Image image;
  public ParticleSystem particles;

  public AudioSource audioSource;

  public Vector2 audioPitchRange = new Vector2( 0.9f, 1.1f );
  [Range( 0, 1 )]
    public float audioRestartScalar = 0.3f;
  public float bingTime = 0.25f;
  /// <summary>
  /// Per-axis multipliers at the start of the pulse. The defaults (1, 1.5) stretch the image only
  /// vertically, to 1.5 times its height.
  /// </summary>
  public Vector2 bingScaleScaler = new Vector2( 1f, 1.5f );
  public Color bingColor = new Color( 1, 1, 1, 1 );

  public bool updateColor = true;
  Vector2 initialScale;
  Color initialColor;
  float bingDelta;

  void Awake() {
    initialColor = new Color( image.color.r, image.color.g, image.color.b, image.color.a );
    initialScale = new Vector2( transform.localScale.x, transform.localScale.y );
    bingDelta = bingTime;
  } // eo awake

  void LateUpdate() {
    // bingDelta can pass bingTime on the last step, but SmoothStep clamps t to 1, so color and
    // scale land exactly on their initial values.
    if ( bingDelta < bingTime ) {
      bingDelta += Time.deltaTime;
      float t = bingDelta / bingTime;
      if ( updateColor ) {
        image.color = new Color( Mathf.SmoothStep( bingColor.r, initialColor.r, t ), Mathf.SmoothStep( bingColor.g, initialColor.g, t ), Mathf.SmoothStep( bingColor.b, initialColor.b, t ), Mathf.SmoothStep( bingColor.a, initialColor.a, t ) );
      }
      transform.localScale = new Vector3( Mathf.SmoothStep( initialScale.x * bingScaleScaler.x, initialScale.x, t ), Mathf.SmoothStep( initialScale.y * bingScaleScaler.y, initialScale.y, t ), transform.localScale.z );

    }
  }
  public void bing( bool enableParticles = true, bool sound = true ) {
    bingDelta = 0f;
    if ( enableParticles && particles != null ) {
      particles.Play();
    }
    if ( sound && audioSource != null ) {
      audioSource.pitch = Random.Range( audioPitchRange.x, audioPitchRange.y );
      // A new bing only restarts the clip if playback is at 0 or past audioRestartScalar of its
      // length. For example, with a 1 s clip and 0.3, bings within 0.3 s keep playing the current
      // sound, though its pitch is still re-rolled.
      if ( audioSource.time >= audioSource.clip.length * audioRestartScalar || audioSource.time <= 0f ) {
        audioSource.Play();
      }
    }
  } // eo bing
}
