// Stand-in for the tiled sprite renderer component that platforms build: it holds the material,
// the tiling size and the flip that it is given. Nothing is drawn.
using UnityEngine;

public class TiledSpriteRenderer : MonoBehaviour
{
	public Material sharedMaterial;
	public bool flipHorizontal;
	public Vector2 size { get; private set; }

	public void SetTiling(Vector2 size, Sprite sprite, SpriteAlignment alignment)
	{
		this.size = size;
	}
}
