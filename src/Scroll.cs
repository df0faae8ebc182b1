/*
 * This scrolls a mesh's main texture at a constant rate. When the object also has a Parallax, it
 * adds the same step to Parallax.UVoffset, because Parallax rewrites the texture offset later in
 * the frame.
 */
using UnityEngine;

public class Scroll : MonoBehaviour {
  public Vector2 moveSpeed = new Vector2( 1f, 0f );
  Material material;
  Parallax parallax;

  void Awake() {
    material = GetComponent<MeshRenderer>().material;
    parallax = GetComponent<Parallax>();
  }

  void FixedUpdate() {
    Vector2 offset = material.GetTextureOffset( "_MainTex" );
    // moveSpeed is scaled by 0.01 per second, so (1, 0) moves a full texture width every 100
    // seconds.
    material.SetTextureOffset( "_MainTex", offset + moveSpeed * 0.01f * Time.deltaTime );
    if ( parallax != null ) {
      parallax.UVoffset += moveSpeed * 0.01f * Time.deltaTime;
    }
  }
}
