/*
 * A floating points label that triggers its start animation and is destroyed 3 seconds after the
 * animation reports finishing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Points : MonoBehaviour {
  public AnimHelper startAnimation;
  public Text text;
  
  void Awake() {
    startAnimation.Initialize( gameObject );
  } // eo awake

  void Start() {
    startAnimation.Trigger();
    startAnimation.FinishCallback( () => {
      Destroy( gameObject, 3f );
    } );
  } // eo start
}
