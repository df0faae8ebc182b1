/*
 * Reports achievements to the active social platform. Start sets up the Google Play service, and
 * unlockAchievement marks a configured achievement as fully complete.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{

	/////////////
	// PROPERTIES //
	/////////////
	[System.Serializable]
	public class AchievementProperties
	{
		public string gameCenterId;
		public string googlePlayId;
	}
	public AchievementProperties reachedLevel10;
	public AchievementProperties reachedLevel20;
	public AchievementProperties rankSilver;
	public AchievementProperties rankGold;
	public AchievementProperties rankMaster;
	public AchievementProperties rankLegend;


	////////////////
	// CORE LOGIC //
	////////////////
	void Start()
	{
		// INIT. GAME SERVICE APIS.
		Pipesession.instance.setupGooglePlay();
	}


	////////////////
	// EXTRA LOGIC //
	////////////////
	public void unlockAchievement(AchievementProperties achievement)
	{
		// Reporting is skipped while no user is signed in, and nothing is kept for later. The
		// Google Play id is sent with 100.0, which marks full completion, and the callback does
		// nothing with the result.
		if(!Social.Active.localUser.authenticated) return;
		string achievementId = achievement.googlePlayId;
		Social.Active.ReportProgress(achievementId, 100.0, 
		    (bool success) => { 
			} 
		); 
	}

}
