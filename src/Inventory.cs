/*
 * Keeps a fixed set of saved player values, each typed as int, float, time span, string or bool,
 * and converts them to and from a JSONObject. Awake indexes the inspector-filled items by ItemName
 * and copies their starting values into cache fields, which reset restores. Loading and saving
 * both run validate, which clamps negatives to zero and rebuilds the total purchase counter from
 * the four gem-pack counters. get builds the index itself when it is called before Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory : MonoBehaviour {
	public enum ItemName {
		None,
		ExtraEnergy,
		SuperMagnet,
		MultiplierBooster,
		ShieldProtection,
		Tut_Energy,Tut_LevelUp,Tut_ChargeControls,
		Anal_GemsPack1,Anal_GemsPack2,Anal_GemsPack3,Anal_GemsPack4,
		Anal_Pwr_Magnet,Anal_Pwr_Energy,Anal_Pwr_Multiplier,Anal_Pwr_Sheild,
		Anal_AdsWatched, Anal_RoulettPurchase, Anal_GamesPlayed, Anal_Purchases,
		Stat_Candies, Stat_Time, Stat_Jumps
	}

	[System.Serializable]
	public class SaveItem {

		public enum DataType {
			None,
			Int,
			Float,
			Date,
			String,
			Bool
		}

		public string name;
		/// <summary>
		/// This is the lookup key; two items with the same ItemName make Awake throw from
		/// Dictionary.Add.
		/// </summary>
		public ItemName itemName = ItemName.None;
		/// <summary>
		/// The key under which the value is written to and read from JSON.
		/// </summary>
		public string dataName;
		public DataType type = DataType.None;
		/// <summary>
		/// Skips both the clamping and the purchase realignment in validate.
		/// </summary>
		public bool dontValidate = false;
		[Header("Vars")]
		public int _int = 0;
		public float _float = 0;
		public System.TimeSpan _date = System.TimeSpan.Zero;
		public string _string;
		public bool _bool = false;

		/// <summary>
		/// Snapshots taken in Awake from the inspector values; reset copies them back.
		/// </summary>
		[System.NonSerialized] public int cache_int;
		[System.NonSerialized] public float cache_float;
		[System.NonSerialized] public System.TimeSpan cache_date;
		[System.NonSerialized] public string cache_string;
		[System.NonSerialized] public bool cache_bool;
		/// <summary>
		/// Defaults to true, so reset leaves an item alone unless the inspector clears this flag.
		/// </summary>
		public bool dontReset = true;
	}
	public SaveItem[] items;
	public Dictionary<ItemName, SaveItem> dic = new Dictionary<ItemName, SaveItem>();
	void Awake() {
		// This guard lets get call Awake early without indexing the items twice.
		if (dic.Count > 0) {
			return;
		}
		foreach (SaveItem item in items) {
			item.cache_int = item._int;
			item.cache_float = item._float;
			// Rebuilt from its components, which keeps whole milliseconds and drops any finer
			// ticks.
			item.cache_date = new System.TimeSpan (
				item._date.Days,
				item._date.Hours,
				item._date.Minutes,
				item._date.Seconds,
				item._date.Milliseconds
			);
			item.cache_string = string.Copy (item._string);
			item.cache_bool = item._bool;

			dic.Add (item.itemName, item);
		}
	}
	/// <summary>
	/// Returns null and logs an error for a key that no item carries.
	/// </summary>
	public SaveItem get(ItemName key) {
		if (dic.Count <= 0) {
			Awake ();
		}
		SaveItem item;
		if (dic.TryGetValue (key, out item)) {
			return item;
		}
		Debug.LogError ("Cannot find inventory item \"" + key + "\"!");
		return null;
	}
	private void validate() {
		foreach (var item in items) {
			if (!item.dontValidate) {

				switch (item.type) {
				case SaveItem.DataType.Int:
					// Negative values are clamped to zero, so an int of -3 becomes 0.
					item._int = Mathf.Max(0, item._int);
					break;
				case SaveItem.DataType.Float:
					item._float = Mathf.Max(0, item._float);
					break;
				case SaveItem.DataType.Date:
					item._date = item._date < System.TimeSpan.Zero ? System.TimeSpan.Zero : item._date;
					break;
				}

				// Example: pack counters of 2, 1, 0 and 0 with a stored total of 5 give p = 3, so
				// an error is logged and the total is rewritten to 3.
				if (item.itemName == ItemName.Anal_Purchases) {
					int p =
						get(ItemName.Anal_GemsPack1)._int +
						get(ItemName.Anal_GemsPack2)._int +
						get(ItemName.Anal_GemsPack3)._int +
						get(ItemName.Anal_GemsPack4)._int;
					if (p != item._int) {
						Debug.LogError("Purchases are not aligned!");
						item._int = p;
					}
				}
			}
		}
	}
	/// <summary>
	/// An item whose dataName is missing from the JSON keeps its current value. Numbers are
	/// truncated by the int cast, so 4.9 loads as 4.
	/// </summary>
	public void loadJSONObject(JSONObject json) {
		foreach (var item in items) {
			switch (item.type) {
			case SaveItem.DataType.Int:
				if (json.HasField (item.dataName)) {
					item._int = (int)json [item.dataName].n;
				}
				break;
			case SaveItem.DataType.Float:
				if (json.HasField (item.dataName)) {
					item._float = json [item.dataName].n;
				}
				break;
			case SaveItem.DataType.Date:
				if (json.HasField (item.dataName)) {
					// Dates use the layout getJSONObject writes: 1 day, 2 h, 3 min, 4 s and 5 ms
					// are stored as D 1, H 2, M 3, S 4 and m 5.
					JSONObject d = json [item.dataName];
					item._date = new System.TimeSpan (
						(int)d ["D"].n,
						(int)d ["H"].n,
						(int)d ["M"].n,
						(int)d ["S"].n,
						(int)d ["m"].n
					);
				}
				break;
			case SaveItem.DataType.String:
				if (json.HasField (item.dataName)) {
					item._string = json [item.dataName].str;
				}
				break;
			case SaveItem.DataType.Bool:
				if (json.HasField (item.dataName)) {
					item._bool = json [item.dataName].b;
				}
				break;
			}
		}
		validate ();
	}
	public JSONObject getJSONObject() {
		// Validated first, so stored values are clamped and the purchase total is aligned before
		// anything is written.
		validate ();
		JSONObject json = new JSONObject();
		foreach (var item in items) {
			switch (item.type) {
			case SaveItem.DataType.Int:
				json.AddField (item.dataName, item._int);
				break;
			case SaveItem.DataType.Float:
				json.AddField (item.dataName, item._float);
				break;
			case SaveItem.DataType.Date:
				JSONObject d = new JSONObject ();
				d.AddField ("D", item._date.Days);
				d.AddField ("H", item._date.Hours);
				d.AddField ("M", item._date.Minutes);
				d.AddField ("S", item._date.Seconds);
				d.AddField ("m", item._date.Milliseconds);
				json.AddField (item.dataName, d);
				break;
			case SaveItem.DataType.String:
				json.AddField (item.dataName, item._string);
				break;
			case SaveItem.DataType.Bool:
				json.AddField (item.dataName, item._bool);
				break;
			}
		}
		return json;
	}
	/// <summary>
	/// Only items with dontReset cleared are restored, each to the value cached in Awake.
	/// </summary>
	public void reset() {
		foreach (var item in items) {
			if (item.dontReset)
				continue;
			switch (item.type) {
			case SaveItem.DataType.Int:
				item._int = item.cache_int;
				break;
			case SaveItem.DataType.Float:
				item._float = item.cache_float;
				break;
			case SaveItem.DataType.Date:
				item._date = new System.TimeSpan (
					item.cache_date.Days,
					item.cache_date.Hours,
					item.cache_date.Minutes,
					item.cache_date.Seconds,
					item.cache_date.Milliseconds
				);
				break;
			case SaveItem.DataType.String:
				item._string = string.Copy (item.cache_string);
				break;
			case SaveItem.DataType.Bool:
				item._bool = item.cache_bool;
				break;
			}
		}
	}
}
