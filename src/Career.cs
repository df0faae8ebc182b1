/*
 * Holds career progress as key/value pairs whose keys double as JSON field names. loadJSONObject
 * overwrites only the fields present and then clamps them. getJSONObject clamps, then writes every
 * field, with the last game-over date as a nested object. loaded records that a load has happened.
 */
using System;
using UnityEngine;

public class Career : MonoBehaviour {
	
	public bool loaded;
	
	public UnityKeyValuePair<string, float> xp = new UnityKeyValuePair<string,float>("XP", 0);
	public UnityKeyValuePair<string, float> level = new UnityKeyValuePair<string,float>("lvl", 1);
	public UnityKeyValuePair<string, float> gems = new UnityKeyValuePair<string,float>("gem", 0);
	public UnityKeyValuePair<string, float> highScore = new UnityKeyValuePair<string, float>("hiSc", 0);
	public UnityKeyValuePair<string, float> rank = new UnityKeyValuePair<string, float>("rak",0);
	public UnityKeyValuePair<string, float> rankTargetStreak = new UnityKeyValuePair<string, float>("raSt",0);
	public UnityKeyValuePair<string, DateTime> lastGameOverDate = new UnityKeyValuePair<string, DateTime>("laGaD", DateTime.Now);
	
	/// <summary>
	/// Level is kept in 1..maxLevel and rank in 0..maxRank-1, e.g. rank 7 with maxRank 5 becomes 4;
	/// rankTargetStreak and the date are not checked.
	/// </summary>
	void validate()
	{
		xp.Value = Mathf.Max(0, xp.Value);
		level.Value = Mathf.Clamp(level.Value, 1, Pipeline.instance.leveling.maxLevel);
		gems.Value = Mathf.Max(0, gems.Value);
		highScore.Value = Mathf.Max(0, highScore.Value);
		rank.Value = Mathf.Clamp(rank.Value, 0, Pipeline.instance.leveling.maxRank - 1);
	}
	
	public void loadJSONObject(JSONObject json)
	{
		if (json.HasField(xp.Key))
		{
			xp.Value = json[xp.Key].n;
		}
		if (json.HasField(level.Key))
		{
			level.Value = json[level.Key].n;
		}
		if (json.HasField(gems.Key))
		{
			gems.Value = json[gems.Key].n;
		}
		if (json.HasField(highScore.Key))
		{
			highScore.Value = json[highScore.Key].n;
		}
		if (json.HasField(rank.Key))
		{
			rank.Value = json[rank.Key].n;
		}
		if (json.HasField(rankTargetStreak.Key))
		{
			rankTargetStreak.Value = json[rankTargetStreak.Key].n;
		}
		// The DateTime constructor throws if any stored component is out of range, e.g. a month of
		// 13.
		if (json.HasField(lastGameOverDate.Key))
		{
			JSONObject dateNested = json[lastGameOverDate.Key];

			lastGameOverDate.Value = new DateTime(
				(int)dateNested["Y"].n, 
				(int)dateNested["M"].n, 
				(int)dateNested["D"].n, 
				(int)dateNested["h"].n,
				(int)dateNested["m"].n, 
				(int)dateNested["s"].n);
			
		}

		// Clamping after reading corrects out-of-range saved values before any other code uses
		// them.
		validate();
		
		loaded = true;
	}
	
	public JSONObject getJSONObject()
	{
		validate();
		
		JSONObject json = new JSONObject();
		json.AddField(xp.Key, xp.Value);
		json.AddField(level.Key, level.Value);
		json.AddField(gems.Key, gems.Value);
		json.AddField(highScore.Key,highScore.Value);
		json.AddField(rank.Key, rank.Value);
		json.AddField(rankTargetStreak.Key, rankTargetStreak.Value);

		// Only whole seconds are written, so a save and load round trip drops milliseconds.
		JSONObject dateNested = new JSONObject();
		dateNested.AddField("Y", lastGameOverDate.Value.Year);
		dateNested.AddField("M", lastGameOverDate.Value.Month);
		dateNested.AddField("D", lastGameOverDate.Value.Day);
		dateNested.AddField("h", lastGameOverDate.Value.Hour);
		dateNested.AddField("m", lastGameOverDate.Value.Minute);
		dateNested.AddField("s", lastGameOverDate.Value.Second);

		json.AddField(lastGameOverDate.Key, dateNested);
		
		return json;
	}
	
	/// <summary>
	/// Restores the defaults with fresh pairs but keeps gems. It neither clamps nor changes loaded.
	/// </summary>
	public void reset()
	{
		xp = new UnityKeyValuePair<string, float>("XP", 0);
		level = new UnityKeyValuePair<string, float>("lvl", 1);
		highScore = new UnityKeyValuePair<string, float>("hiSc", 0);
		rank = new UnityKeyValuePair<string, float>("rak", 0);
		rankTargetStreak = new UnityKeyValuePair<string, float>("raSt", 0);
		lastGameOverDate = new UnityKeyValuePair<string, DateTime>("laGaD", DateTime.Now);
	}
	
}
