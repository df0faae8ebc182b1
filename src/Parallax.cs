/*
 * A scrolling background layer on a mesh whose quad follows the game camera's x. LateUpdate works
 * out the texture's size in world units, tiles the material so the quad covers the camera's world
 * width, and scrolls the UV offset with camera x for the parallax effect. It also places the layer
 * vertically: at its own y, at camera y, or anchored to the screen bottom. UVoffset holds a base
 * offset that other components, such as Scroll, may add to.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
  public Vector2 UVoffset = Vector2.zero;
  public float cameraScalar = 1f;
  public bool startRandomX_Offset = true;
  public bool anchorToCameraY;
  public bool stretchY_ToScreen;
  public bool anchorBottomScreen;
  public float anchorY_Offset;
  public bool loadMipMap = true;
  Camera gameCamera;
  Vector2 spriteDimensions = Vector2.zero;
  Vector2 spriteUnits = Vector2.zero;
  Vector2 UVpixelUnit = Vector2.zero;
  Material material;
  CameraManager cameraManager;
  Texture2D mipTexture;

  void Awake() {
    gameCamera = Pipeline.instance.gameCamera;
    // MeshRenderer.material returns this renderer's own material instance, so texture scale and
    // offset changes affect only this layer.
    material = GetComponent<MeshRenderer>().material;
    cameraManager = Pipeline.instance.cameraManager;
    spriteDimensions = new Vector2( material.mainTexture.width, material.mainTexture.height );
    if ( startRandomX_Offset ) {
      UVoffset = UVoffset + new Vector2( Random.Range( 0f, 1f ), 0f );
    }
  } // eo awake

  void LateUpdate() {
    // The effective pixels per unit scale with the texture's largest side relative to
    // textureBaseSize. For example, a 2048×512 texture with base 1024 and 100 ppu gives 200 ppu,
    // or 10.24×2.56 units.
    float pixelsPerUnit = Pipeline.instance.pixelsPerUnit * ( Mathf.Max( spriteDimensions.x, spriteDimensions.y ) / Pipeline.instance.textureBaseSize );
    spriteUnits = new Vector2( spriteDimensions.x / pixelsPerUnit, spriteDimensions.y / pixelsPerUnit );
    UVpixelUnit = new Vector2( 1f / spriteUnits.x, 1f / spriteUnits.y );
    Vector2 parentScale = new Vector2( transform.lossyScale.x / transform.localScale.x, transform.lossyScale.y / transform.localScale.y );

    // Calc needed texture sprite mesh expansion
    float scalarNeeded = Mathf.Max( 1f, cameraManager.worldDimensions.x / ( spriteUnits.x * parentScale.x ) );
    material.SetTextureScale( "_MainTex", new Vector2( scalarNeeded, 1 ) );

    // Stretch scale to cover the screen width, and optionally its height
    transform.localScale = new Vector3( scalarNeeded * spriteUnits.x, stretchY_ToScreen ? cameraManager.worldDimensions.y / parentScale.y : spriteUnits.y, transform.localScale.z );

    // Calculate new matrial uv scrolling
    UVoffset.x -= Mathf.Floor( UVoffset.x );
    UVoffset.y -= Mathf.Floor( UVoffset.y );
    // Camera x converted to texture widths and multiplied by cameraScalar. With scale 1 the
    // texture stays fixed relative to the world, and smaller values make the layer lag like a
    // distant background. Wrapping keeps the offset in 0..1.
    Vector2 newUV_Offset = ( UVoffset + new Vector2( gameCamera.transform.position.x * UVpixelUnit.x * cameraScalar, 0 ) );
    newUV_Offset.x -= Mathf.Floor( newUV_Offset.x );
    newUV_Offset.y -= Mathf.Floor( newUV_Offset.y );

    // Set UV offset per game camera
    material.SetTextureOffset( "_MainTex", newUV_Offset );

    // Move this sprite game object
    float yOffset = transform.position.y;
    if ( anchorToCameraY ) {
      yOffset = gameCamera.transform.position.y;
    } else if ( anchorBottomScreen ) {
      // This sets the layer's center half its scaled sprite height above the camera's bottom
      // anchor, so its bottom edge sits there, raised by anchorY_Offset given in pixels.
      yOffset = cameraManager.yBottomAnchor + anchorY_Offset / Pipeline.instance.pixelsPerUnit + parentScale.y * spriteUnits.y * 0.5f;
    }
    transform.position = new Vector3( gameCamera.transform.position.x, yOffset, transform.position.z );
  } // eo update
}
