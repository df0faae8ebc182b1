using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The session's modules, kept across scene loads. The copy that a reloaded scene brings destroys
/// itself, so Pipesession.instance stays the first one.
/// </summary>
public class Pipesession : MonoBehaviour
{
	public static Pipesession instance;

	public enum Transitioned { None, Restart, MainMenu }

	public AudioMixer audioMixer;
	public string platform = "GooglePlay";
	public SettingsManager settings;
	public Career career;
	public Inventory inventory;
	public OfferManager offerManager;
	public Ads ads;
	public Leaderboard leaderboard;
	public AchievementManager achievements;
	public InAppPurchases inAppPurchases;
	public Music music;
	public LoadingScreen loadingScreen;

	[NonSerialized]
	public bool startUp = true;
	[NonSerialized]
	public Transitioned transitioned = Transitioned.None;

	bool signInStarted = false;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Signs the local user in once in a session; later calls do nothing.
	/// </summary>
	public void setupGooglePlay()
	{
		if (signInStarted)
		{
			return;
		}
		signInStarted = true;
		Social.Active.localUser.Authenticate((bool success) =>
		{
			Debug.Log("Sign-in " + (success ? "succeeded" : "failed"));
		});
	}
}
