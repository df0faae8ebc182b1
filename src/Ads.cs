/*
 * Shows a Unity Ads placement by id and, when the ad closes, reports the result to one of two
 * optional callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {

	public string rouletteAdId = "rewardedVideo";
	public string forceAdId = "video";

	public void showAd(string adId, Action successCallback, Action failCallback)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback =   new Action<ShowResult>( (ShowResult adWatchResult) =>
		{
			// Only a fully watched ad counts as success; Skipped and Failed both go to
			// failCallback, and a null callback is ignored.
			if (adWatchResult == ShowResult.Finished)
			{
				if (successCallback != null)
				{
					successCallback();
				}
			}
			else
			{
				if (failCallback != null)
				{
					failCallback();
				}
			}
		});
		
		Advertisement.Show(adId, options);
	}
}
