/*
 * Makes and caches editable copies of textures and sprites, keyed by asset name in static
 * dictionaries shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : MonoBehaviour {
	static Dictionary<string,Texture2D> texDic = new Dictionary<string,Texture2D>();
	static Dictionary<string,Sprite> spriteDic = new Dictionary<string,Sprite>();
	/// <summary>
	/// The copy keeps size and format and gains mipmaps, except RGBA4444 sources, which become
	/// RGBA32. A different texture with an already-cached name gets the first one's copy.
	/// </summary>
	public Texture2D setupTexture(Texture2D original){
		if(texDic.ContainsKey(original.name) == false){
			Texture2D copy;
			if(original.format == TextureFormat.RGBA4444){
				copy =  new Texture2D (original.width, original.height, TextureFormat.RGBA32, true);
				copy.SetPixels32(original.GetPixels32());
			}else{
				copy =  new Texture2D (original.width, original.height, original.format, true);
				copy.SetPixels32(original.GetPixels32());
			}
			copy.Apply();
			texDic.Add(original.name, copy);
			return copy;
		}else{
			Texture2D lookups;
			if(texDic.TryGetValue(original.name, out lookups)){
				return lookups;
			}
		}
		return null;
	}
	
	public Sprite setupSprite(Sprite original){
		if(spriteDic.ContainsKey(original.name) == false){
			Texture2D copy = setupTexture(original.texture);
			try {
				// Builds on the copied texture with the original's rect, pivot and pixels per
				// unit. If this throws, the original sprite is cached and returned, so later calls
				// get it too.
				Sprite copySprite = Sprite.Create(copy, original.textureRect, original.pivot, original.pixelsPerUnit);
				copySprite.name = original.name;
				spriteDic.Add(original.name, copySprite);
				return copySprite;
			}catch(System.Exception){
				spriteDic.Add(original.name, original);
				return original;
			}
		}else{
			Sprite lookups;
			if(spriteDic.TryGetValue(original.name, out lookups)){
				return lookups;
			}
		}
		return null;
	}
}
