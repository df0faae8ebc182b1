/*
 * Builds a sprite display under this object: a child "Renderer" holding a SpriteRenderer or UI
 * Image for sprite, and a child fitter object, each with its own RectTransform. The component also
 * registers itself in a shared updater batch. fixate reuses children and components that already
 * exist and adds only missing ones, so repeated calls do not create duplicates. Because of
 * ExecuteInEditMode, it also runs in the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteRect : MonoBehaviour
{
  public Sprite sprite;
  public RenderType renderType = RenderType.GUI_Image;
  public ScaleType scaleType = ScaleType.PreserveAspect;
  [Tooltip("Apply RectTransform Pivot properties")]
  public bool anchor = true;

  /// <summary>
  /// These fields are hidden but public, so Unity serializes them; a reloaded object finds its
  /// existing children instead of creating new ones.
  /// </summary>
  [HideInInspector]
	public RectTransform containerRect;
  [HideInInspector]
	public SpriteRenderer spriteRenderer;
  [HideInInspector]
  public Image image;
  [HideInInspector]
  public RectTransform spritesRect;
	[HideInInspector]
  public GameObject childRenderer;
  [HideInInspector]
  public GameObject fitterRectObject;
  [HideInInspector]
  public RectTransform fitterRect;

  public enum RenderType
	{
    SpriteRenderer,
    GUI_Image
	}

	public enum ScaleType
	{
    None,
    Fit,
    PreserveAspect
	}

  void Awake()
  {
    // Awake reads Pipeline.instance through fixate, so it must exist whenever this runs, including
    // in edit mode.
    fixate();
  }

  public void fixate()
  {
    // The Contains check stops repeat calls from adding duplicate entries, and a component without
    // a sprite is never registered.
    if(!Pipeline.instance.spriteRectUpdater.batch.Contains(this) && sprite != null)
    {
      Pipeline.instance.spriteRectUpdater.batch.Add(this);
    }

    containerRect = gameObject.GetComponent<RectTransform>();

    if(childRenderer == null)
    {
      childRenderer = new GameObject("Renderer");
      childRenderer.transform.SetParent(gameObject.transform, false);
			childRenderer.gameObject.layer = gameObject.layer;
    }

    if(fitterRectObject == null)
    {
      fitterRectObject = new GameObject(gameObject.name + " Fitter");
      fitterRectObject.transform.SetParent(gameObject.transform, false);
			fitterRectObject.layer = gameObject.layer;
    }

    // Attach SpriteRenderer
    if(sprite != null)
    {
			// Sprite Renderer
      spriteRenderer = childRenderer.GetComponent<SpriteRenderer>();

      // Only the chosen render type is added; an existing component of the other type is kept and
      // also receives the sprite.
      if(spriteRenderer == null && renderType == RenderType.SpriteRenderer)
      {
        spriteRenderer = childRenderer.AddComponent<SpriteRenderer>();
      }

      if(spriteRenderer != null)
      {
        spriteRenderer.sprite = sprite;
      }

			// UI Image
      image = childRenderer.GetComponent<Image>();

      if(image == null && renderType == RenderType.GUI_Image)
      {
        image = childRenderer.AddComponent<Image>();
      }

      if(image != null)
      {
        image.sprite = sprite;
      }
    }

		// RectTransform
    spritesRect = childRenderer.GetComponent<RectTransform>();

    // A new GameObject has a plain Transform, so the first call adds the RectTransform here.
    if(spritesRect == null)
    {
      spritesRect = childRenderer.AddComponent<RectTransform>();
    }

    // Fitter RectTransform
    fitterRect = fitterRectObject.gameObject.GetComponent<RectTransform>();

    if(fitterRect == null)
    {
      fitterRect = fitterRectObject.gameObject.AddComponent<RectTransform>();
    }
  }

  void OnDestroy()
  {
    // Removes this component from the batch so the updater no longer refers to a destroyed object.
    Pipeline.instance.spriteRectUpdater.batch.Remove(this);
  }
}
