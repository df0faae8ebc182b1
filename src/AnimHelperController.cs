/*
 * Builds a name lookup of the AnimHelpers set in the inspector and initializes each one under this
 * GameObject in Awake; getAnimHelper returns null for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimHelperController : MonoBehaviour
{
	[System.Serializable]
	public class AnimProperties
	{
		public string name;

		public AnimHelper animHelper;
	}
	
	public AnimProperties[] animations;
	
	public Dictionary<string, AnimHelper> animationDictionary = new Dictionary<string, AnimHelper>();
	
	void Awake()
	{
		foreach (var anim in animations)
		{
			anim.animHelper.Initialize(gameObject);
			// Add throws on a duplicate key, so every entry needs a distinct name.
			animationDictionary.Add(anim.name, anim.animHelper);
		}
	}
	
	public AnimHelper getAnimHelper(string AnimHelperName)
	{
		AnimHelper animHelper = null;
		
		animationDictionary.TryGetValue(AnimHelperName, out animHelper);
		
		return animHelper;
	}
}
