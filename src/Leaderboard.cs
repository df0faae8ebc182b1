/*
 * Reports scores and levels to the active social platform and opens its leaderboard UI. Start
 * selects the Google Play board IDs and, for a user who is signed in, creates leaderboard objects
 * for them in static fields.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Leaderboard : MonoBehaviour {
	public string gameCenter_HighScore = "com.Normemex.JunoJump.HighScore";
	public string gameCenter_HighLevel = "com.Normemex.JunoJump.HighLevel";
	public string googlePlay_HighScore = "GOOGLE_PLAY_HIGH_SCORE_LEADERBOARD_ID";
	public string googlePlay_HighLevel = "GOOGLE_PLAY_HIGH_LEVEL_LEADERBOARD_ID";

	private string highScoreLeaderboard = string.Empty;
	private string highLevelLeaderboard = string.Empty;
	/// <summary>
	/// Static, so these are shared by every instance and keep the last boards created.
	/// </summary>
	private static ILeaderboard m_leaderboard_HighScore = null;
	private static ILeaderboard m_leaderboard_HighLevel = null;

	// Use this for initialization
	void Start () {
		Pipesession.instance.setupGooglePlay ();
		// Only the Google Play IDs are put into use.
		highScoreLeaderboard = googlePlay_HighScore;
		highLevelLeaderboard = googlePlay_HighLevel;
		// Boards are created only if the user was already signed in when Start ran.
		if (Social.Active.localUser.authenticated) {
			m_leaderboard_HighScore = Social.Active.CreateLeaderboard ();
			m_leaderboard_HighScore.id = highScoreLeaderboard;
			m_leaderboard_HighLevel = Social.Active.CreateLeaderboard ();
			m_leaderboard_HighLevel.id = highLevelLeaderboard;
		}
	}

	public void submitScore(int score, System.Action<bool> callback) {
		// When nobody is signed in, the score is dropped and callback is never called.
		if (!Social.Active.localUser.authenticated) {
			return;
		}
		// The int converts to the long that ReportScore takes.
		Social.Active.ReportScore (score, highScoreLeaderboard, callback);
	}

	public void submitLevel(int level, System.Action<bool> callback) {
		if (!Social.Active.localUser.authenticated) {
			return;
		}
		Social.Active.ReportScore (level, highLevelLeaderboard, callback);
	}

	public void openLeaderboards() {
		if (!Social.Active.localUser.authenticated) {
			// Sign-in may finish later, so the boards open from its callback.
			Social.Active.localUser.Authenticate ((bool success) => {
				if (success) {
					Social.Active.ShowLeaderboardUI ();
				}
			});
			return;
		}
		// The user is already signed in, so the UI opens at once.
		Social.Active.ShowLeaderboardUI ();
	}
}
