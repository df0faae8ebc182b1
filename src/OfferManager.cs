/*
 * Rate-limits offers. An offer becomes due after offerMin game overs, or after minTime seconds
 * have passed since it last fired, timed against the career's last game-over date.
 */
using UnityEngine;
using System;

public class OfferManager : MonoBehaviour
{

	///////////////
	// PROPERTIIES //
	///////////////
	[System.Serializable]
	public class OfferProperties
	{
		public int offerIterator;
		public int offerMin;
		public float minTime;
		[System.NonSerialized]
		public DateTime lastTime = DateTime.Now;
	}
	public OfferProperties ad_roulette;
	public OfferProperties ad_force;
	public bool enableOffers = true;


	/////////////////
	// CORE LOGIC //
	/////////////////
	void Awake()
	{
		enableOffers = true;
	}


	///////////////////
	// GAMEOVERGOOD //
	///////////////////
	public bool offerGameOverGood(OfferProperties offer, bool checkOnly = false)
	{
		// IGNORE ALL OFFERS.
		if(!enableOffers) return false;

		DateTime currentTime = Pipesession.instance.career.lastGameOverDate.Value;
		if(checkOnly) {
			// checkOnly predicts the next counting call without changing any state, which is why
			// it adds 1. For a counting call with offerMin 3 and the time not yet elapsed, the
			// results are false, false, then true, after which the counter and timer reset.
			return (offer.offerIterator + 1) >= offer.offerMin || (currentTime - offer.lastTime).TotalSeconds >= offer.minTime;
		}
		else {
			// RETURN TRUE ON MIN VALUES.
			offer.offerIterator++;
			if(offer.offerIterator >= offer.offerMin || (currentTime - offer.lastTime).TotalSeconds >= offer.minTime) {
				offer.offerIterator = 0;
				offer.lastTime = currentTime;
				return true;
			}
			return false;
		}
	}
}
