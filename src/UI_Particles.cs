using UnityEngine;

/// <summary>
/// Spawns gem sprites (GemsUI) under itself, spread over a time in unscaled time, each flying to
/// the gem counter and adding one to the displayed balance on arrival.
/// </summary>
public class UI_Particles : MonoBehaviour
{
	public GameObject gemPrefab;
	public RectTransform target;

	int queued = 0;
	float interval = 0;
	float delta = 0;

	public void emit(int amount, float seconds)
	{
		queued += amount;
		interval = seconds / Mathf.Max(1, queued);
	}

	void Update()
	{
		if (queued <= 0)
		{
			delta = 0;
			return;
		}
		// Unscaled time, since the stores are open while the game is paused.
		delta += Time.unscaledDeltaTime;
		while (queued > 0 && delta >= interval)
		{
			delta -= interval;
			queued--;
			GameObject gem = Instantiate(gemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			gem.transform.SetParent(transform, false);
			gem.GetComponent<GemsUI>().target = target;
		}
	}
}
