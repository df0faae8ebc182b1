/*
 * A one-shot smoke puff that triggers its start animation and destroys itself when AnimHelper
 * calls the finish callback.
 */
using UnityEngine;

public class SmokePuff : MonoBehaviour {
  public AnimHelper startAnimation;
  void Awake() {
    startAnimation.Initialize( gameObject );
  } // eo awake

  void Start() {
    startAnimation.Trigger();
    startAnimation.FinishCallback( () => {
      Destroy( gameObject );
    } );
  } // eo start
}
