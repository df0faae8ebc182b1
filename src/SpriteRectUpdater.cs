using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame hands every registered SpriteRect's current sprite to its renderer and lays out the
/// renderer rect in its container, by its scale type.
/// </summary>
public class SpriteRectUpdater : MonoBehaviour
{
	public List<SpriteRect> batch = new List<SpriteRect>();

	void LateUpdate()
	{
		foreach (SpriteRect spriteRect in batch)
		{
			if (spriteRect.sprite == null || spriteRect.spritesRect == null)
			{
				continue;
			}
			if (spriteRect.image != null) spriteRect.image.sprite = spriteRect.sprite;
			if (spriteRect.spriteRenderer != null) spriteRect.spriteRenderer.sprite = spriteRect.sprite;
			Vector2 spriteSize = new Vector2(spriteRect.sprite.rect.width, spriteRect.sprite.rect.height);
			Vector2 containerSize = spriteRect.containerRect != null ? spriteRect.containerRect.rect.size : spriteSize;
			switch (spriteRect.scaleType)
			{
				case SpriteRect.ScaleType.None:
					spriteRect.spritesRect.sizeDelta = spriteSize;
					break;
				case SpriteRect.ScaleType.Fit:
					spriteRect.spritesRect.sizeDelta = containerSize;
					break;
				case SpriteRect.ScaleType.PreserveAspect:
					// The largest size of the sprite's aspect that fits inside the container.
					float scale = Mathf.Min(containerSize.x / spriteSize.x, containerSize.y / spriteSize.y);
					spriteRect.spritesRect.sizeDelta = spriteSize * scale;
					break;
			}
		}
	}
}
