/*
 * A bonus effect that, on Start, plays its particles and triggers its AnimHelper, then destroys
 * itself 10 seconds after the animation's finish callback fires.
 */
using UnityEngine;

public class PlusBonus : MonoBehaviour {
  public ParticleSystem particles;
  public AnimHelper startAnimation;

  void Awake() {
    startAnimation.Initialize( gameObject );
  } // eo awake

  void Start() {
    if ( particles != null ) {
      particles.Play();
    }
    startAnimation.Trigger();
    startAnimation.FinishCallback( () => {
      Destroy( gameObject, 10f );
    } );
  } // eo start
}
