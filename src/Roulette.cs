/*
 * Runs a prize roulette bought with gems. promptOpenRoulette or intro opens o_ui, and
 * setupRoulette fills boxesLayer with a row of boxes, each holding a prize drawn by weighted
 * lottery. startSpinDraw sets a high spinVelocity and random damping rates. Update decays the
 * velocity each frame, and once it reaches zero it waits awardDelayTime and then awards
 * currentWinner through the prize manager. After the award, a queued spin rebuilds the wheel;
 * otherwise the UI closes and a buy-again offer appears. readyToSpin and spinStarted decide which
 * calls take effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

using RoulettePrizeSpelling = Language.Spelling.RoulettePrizes.RoulettePrizeSpelling;

public class Roulette : MonoBehaviour
{
	public GameObject rouletteBox;
	public RectTransform boxesLayer;
	public RectTransform winnerLayer;
	public RectTransform tickerRectTransform;
	public RectTransform containerRect;
	public GameObject cursorObject;
  public Text titleText;
  public Text descriptionText;
	public AnimHelper a_intro;
	public AnimHelper a_outro;
	public Vector2 winnerScale = new Vector2(1.3f, 1.3f);
	public float winnerScaleTime = 0.6f;
	/// <summary>
	/// Gems charged by both the first purchase and the buy-again offer; a balance below this
	/// refuses the purchase and charges nothing.
	/// </summary>
	public int gemsCost = 4;

	[Header("Spin Physics")]
	public float velocityScalar = 60;
	public float idleSpinVelocity = 6;
	/// <summary>
	/// Each range is (min, max) for UnityEngine.Random.Range and is drawn again on every spin in
	/// startSpinDraw.
	/// </summary>
	public Vector2 dampPerSecA_Range = new Vector2(22, 25);
  public Vector2 dampPerSecB_Range = new Vector2(3, 3.5f);
  public Vector2 dampTransitionTimeRange = new Vector2(4, 4.5f);
  public float initialSpinVelocity = 65;
  public float awardDelayTime = 1.2f;

	[Header("Ticker")]
	public ImageBing tickerImageBing;

	[NonSerialized]
	public float spinVelocity;
	[NonSerialized]
	public int numberOfBoxes;
	[NonSerialized]
	public Vector3 boxEndStartPoint;
	[NonSerialized]
	public RectTransform rouletteBoxRect;
	[NonSerialized]
	public RouletteBox lastRouletteBox;
	[NonSerialized]
  public RouletteBox currentWinner;

	[Header("Prize Properties")]
	public PrizeProperties[] p_powers;
	public PrizeProperties[] p_other;

	/// <summary>
	/// Maps a ticket identifier back to its prize entry. Dictionary.Add throws on a duplicate key,
	/// so identifiers must be unique across p_powers and p_other together.
	/// </summary>
	Dictionary<int, PrizeProperties> lotteryDic = new Dictionary<int, PrizeProperties>();
	GameObject o_ui;
	RandomLottery.LotteryTicket[] prizeTypeTickets;
  bool spinStarted;
	float currentDampen;
	float dampPerSecA;
	float dampPerSecB;
  bool readyToSpin;
  float transitionDampDelta;
  float transitionDampTime;
  float awardDelayDelta;
	/// <summary>
	/// Counts intro calls made while the UI is already open; each one grants one more spin after
	/// the current award.
	/// </summary>
	int queuedSpins;

  void Awake()
  {
    o_ui = Pipeline.instance.uiManager.rouletteUI;

    a_intro.Initialize(gameObject);
		a_outro.Initialize(gameObject);

		// Setup Roulette Prizes
		lotteryDic.Clear();

		// The ticket array holds power-up tickets first and then the others, and
		// RandomLottery.raffle draws from this combined array.
		int length = p_powers.Length + p_other.Length;

		prizeTypeTickets = new RandomLottery.LotteryTicket[length];

    int index = 0;

		for(int i=0; i<p_powers.Length; i++)
		{
			prizeTypeTickets[index++] = p_powers[i].ticket;
			lotteryDic.Add(p_powers[i].ticket.identifier, p_powers[i]);

			// A NONE prize is still added and can still be drawn; if it wins, Update awards
			// nothing for that spin.
			if(p_powers[i].prizeProperties.prizeType == PrizeManager.PrizeType.NONE)
			{
				Debug.LogError("Power-Up Prize " + i + " is configured as NONE");
			}
		}
		for(int i=0; i<p_other.Length; i++)
		{
      prizeTypeTickets[index++] = p_other[i].ticket;
			lotteryDic.Add(p_other[i].ticket.identifier, p_other[i]);

			if(p_other[i].prizeProperties.prizeType == PrizeManager.PrizeType.NONE)
      {
				Debug.LogError("Others Prize " + i + " is configured as NONE");
			}
		}
  }

  void Update()
  {
    // Unscaled time keeps the wheel moving when timeScale is 0, and the clamp to maximumDeltaTime
    // stops a long frame stall from draining the velocity in one step.
    float deltaTime = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

    if(spinVelocity > 0)
    {
      if(spinStarted)
      {
      	// Spin Physics
        transitionDampDelta += deltaTime;
        // SmoothStep clamps its t, so damping eases from A to B over transitionDampTime and then
        // stays at B. With A=24, B=3, time 4 and scalar 60, damping is 1440 at the start, 810 at 2
        // s and 180 from 4 s on, against a starting velocity of 3900.
        currentDampen = Mathf.SmoothStep(dampPerSecA, dampPerSecB, transitionDampDelta / transitionDampTime) * velocityScalar;
      }
			// Cap velocity
			spinVelocity = Mathf.Max(0, spinVelocity - Mathf.Max(0f, deltaTime * currentDampen));
    }
    else
    {
      if(spinStarted)
      {
        // This uses the raw unscaled delta, not the clamped one, so a stall can finish the award
        // delay in one frame.
        awardDelayDelta += Time.unscaledDeltaTime;

				if(awardDelayDelta >= awardDelayTime)
				{
				  // Cleared first so this block runs once per spin, and so the outro called later
				  // passes its spinStarted guard.
				  spinStarted = false;

					// For a NONE prize nothing follows: no award, no analytics, no queued spin and
					// no outro.
					if(currentWinner.prizeProperties.prizeType != PrizeManager.PrizeType.NONE)
					{
		        Pipeline.instance.prizeManager.award(currentWinner.prizeProperties, delegate()
						{
							// A queued spin rebuilds the boxes and re-arms the wheel without
							// replaying the intro animation.
							if(queuedSpins > 0)
							{
								queuedSpins--;
								setupRoulette();
								readyToSpin = true;
								cursorObject.SetActive(true);
							}
							else
							{
								outro();

								Pipeline.instance.gems.gemsBannerIntro();

                // This buy-again purchase mirrors promptOpenRoulette, and on success it also
                // increments the purchase counter and sends a buyRoulette event.
                Pipeline.instance.promotionsManager.promote("rouletteBuyAgain", delegate(PromoObject promoScript)
                {
                  o_ui.SetActive(false);

                  // Player has enough gems to purchase again
                  if(Pipesession.instance.career.gems.Value >= gemsCost)
                  {
                    o_ui.SetActive(true);

                    a_intro.Trigger();
                    a_intro.FinishCallback(delegate()
                    {
                      readyToSpin = true;
                      spinStarted = false;
                    });

                    // The saved balance and the displayed balance are reduced separately, and the
                    // save call stores the new balance.
                    Pipesession.instance.career.gems.Value -= gemsCost;
                    promoScript.destroyAutomatically = true;
                    Pipeline.instance.saveManager.save();

                    Pipeline.instance.gems.gemsDisplayBalance -= gemsCost;
                    Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);

                    setupRoulette();

                    cursorObject.SetActive(true);

                    titleText.text = Pipeline.instance.language.instance.roulette.title;

                    Pipesession.instance.inventory.get(Inventory.ItemName.Anal_RoulettPurchase)._int++;
                    Analytics.CustomEvent("buyRoulette", new Dictionary<string, object>
                    {
                      { "total", Pipesession.instance.inventory.get(Inventory.ItemName.Anal_RoulettPurchase)._int }
                    });

                    Pipeline.instance.saveManager.save();
                  }
                  // Insufficient balance
                  else
                  {
                    // Not enough gems: nothing is charged, destroyAutomatically is cleared on the
                    // promo object, and the gem banner pulses.
                    promoScript.destroyAutomatically = false;
                    Pipeline.instance.gems.gemsBannerPulse();
                  }
                }, null);
							}
						}, true);

						// Analytics Event
						int prize = 0;
						// Analytics codes run from 1 to 6 by prize type; any other type is
						// reported as 0.
						switch(currentWinner.prizeProperties.prizeType)
						{
							case PrizeManager.PrizeType.GEMS:
							{
								prize = 1;
								break;
							}
							case PrizeManager.PrizeType.PWR_ENERGY:
							{
								prize = 2;
								break;
							}
							case PrizeManager.PrizeType.PWR_MAGNET:
							{
								prize = 3;
								break;
							}
							case PrizeManager.PrizeType.PWR_MULTIPLIER:
							{
								prize = 4;
								break;
							}
							case PrizeManager.PrizeType.PWR_SHIELD:
							{
								prize = 5;
								break;
							}
							case PrizeManager.PrizeType.ROULETTE:
							{
								prize = 6;
								break;
							}
						}

						// Sent as soon as the award is requested, not from inside the award
						// callback.
						Analytics.CustomEvent("roulettePrize", new Dictionary<string, object>
						{
							{ "type", prize },
							{ "quant", currentWinner.prizeProperties.prizeValue }
						});
					}
				}
      }
    }
  }

  /// <summary>
  /// Resets the wheel to idle and rebuilds the row. It destroys the old boxes and creates enough
  /// copies of rouletteBox to cover containerRect plus two extra, each with its own random prize.
  /// </summary>
  void setupRoulette()
  {
		// Tick check bool
    spinStarted = false;

		// Spin idle
		spinVelocity = idleSpinVelocity * velocityScalar;

    // Spin Physics
    transitionDampDelta = 0;
  	awardDelayDelta = 0;
    currentDampen = 0;

		// Destroy last boxes
    foreach(Transform child in boxesLayer.transform)
		{
			// Destroy takes effect at the end of the frame, so old children still exist while the
			// new boxes are added.
			Destroy(child.gameObject);
		}
    foreach(Transform child in winnerLayer.transform)
		{
			Destroy(child.gameObject);
		}

		// Roulette Calculations
    rouletteBoxRect = rouletteBox.GetComponent<RectTransform>();
    // The first box's x is the template's x, minus the container rect's xMax, minus half a box
    // width.
    Vector3 currentStartPoint = new Vector3(rouletteBoxRect.position.x - containerRect.rect.xMax - 0.5f * rouletteBoxRect.sizeDelta.x, rouletteBoxRect.position.y, 0f);

    // Spacing is box width plus the template's anchoredPosition.x. A 1000-wide container with
    // 200-wide boxes and a gap of 20 gives ceil(1000/220)=5, so 7 boxes.
    numberOfBoxes = 2 + Mathf.CeilToInt(containerRect.rect.size.x / (rouletteBoxRect.sizeDelta.x + rouletteBoxRect.anchoredPosition.x));

    boxEndStartPoint = new Vector3
		(
			rouletteBoxRect.localPosition.x + numberOfBoxes * (rouletteBoxRect.sizeDelta.x + rouletteBoxRect.anchoredPosition.x),
    	rouletteBoxRect.localPosition.y,
			rouletteBoxRect.localPosition.z
		);

		// Run through boxes
    for(int boxIndex=0; boxIndex<numberOfBoxes; boxIndex++)
    {
      // The box is placed at currentStartPoint; SetParent with false then keeps those coordinates
      // as its local position inside boxesLayer.
      GameObject newBox = Instantiate(rouletteBox, currentStartPoint, Quaternion.identity) as GameObject;

      newBox.transform.SetParent(boxesLayer.transform, false);

      currentStartPoint.x += rouletteBoxRect.sizeDelta.x + rouletteBoxRect.anchoredPosition.x;

      lastRouletteBox = newBox.GetComponent<RouletteBox>();
			// Each pass overwrites both fields, so after the loop lastRouletteBox and
			// currentWinner refer to the final box.
			currentWinner = lastRouletteBox;
      lastRouletteBox.updateIndex = boxIndex;

      // Assign a random prize to the box
      if(lastRouletteBox != null)
      {
        setupRouletteBox(lastRouletteBox);
      }
    }
  }

	public void tickClick()
	{
    tickerImageBing.bing(true, true);
	}

  /// <summary>
  /// Draws one weighted ticket, finds its prize through lotteryDic, and fills the box's prize,
  /// text, background colour and icon. A lookup miss only logs an error and leaves the box
  /// unchanged.
  /// </summary>
  public void setupRouletteBox(RouletteBox rbox)
  {
		RandomLottery.LotteryTicket lottieTicket = RandomLottery.raffle(prizeTypeTickets);

		PrizeProperties currentPrize;

		if(lotteryDic.TryGetValue(lottieTicket.identifier, out currentPrize))
		{
			rbox.prizeProperties = currentPrize.prizeProperties;

			RoulettePrizeSpelling rps;

			Pipeline.instance.language.instance.roulette.prizeDic.TryGetValue(currentPrize.prizeProperties.prizeType, out rps);

			if(rps != null)
				rbox.descriptionText.text = string.Format(rps.description, currentPrize.prizeProperties.prizeValue.ToString("n0"));
			else
			{
				Debug.LogError("Roulette Language has not been configured properly.");
				rbox.descriptionText.text = "?";
			}

			rbox.boxBackgroundImage.color = currentPrize.prizeProperties.rarityColor;
			rbox.iconImage.sprite = currentPrize.prizeProperties.iconSprite;
		}
		else
    	Debug.LogError("Could not find correct lottery ticket from lottery dictionary!");
  }

  /// <summary>
  /// Shows the gem banner and the "rouletteBuy" promo; the delegate performs the purchase when the
  /// balance covers gemsCost.
  /// </summary>
  public void promptOpenRoulette()
  {
    Pipeline.instance.gems.gemsBannerIntro();

    Pipeline.instance.promotionsManager.promote("rouletteBuy", delegate(PromoObject promoScript)
    {
			if(Pipesession.instance.career.gems.Value >= gemsCost)
			{
        o_ui.SetActive(true);

        a_intro.Trigger();
        // readyToSpin is set only in the intro's finish delegate, so startSpinDraw does nothing
        // while the animation plays.
        a_intro.FinishCallback(delegate()
        {
          readyToSpin = true;
          spinStarted = false;
        });

        Pipesession.instance.career.gems.Value -= gemsCost;
        promoScript.destroyAutomatically = true;
        Pipeline.instance.saveManager.save();

        Pipeline.instance.gems.gemsDisplayBalance -= gemsCost;
        Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);

        setupRoulette();

        cursorObject.SetActive(true);

        titleText.text = Pipeline.instance.language.instance.roulette.title;
			}
			else
			{
        promoScript.destroyAutomatically = false;
        Pipeline.instance.gems.gemsBannerPulse();
			}
    }, null);
  }

  /// <summary>
  /// Opens the roulette for free. A call made while it is already open adds a queued spin instead
  /// of reopening.
  /// </summary>
  public void intro()
  {
		// Already open and patiently waiting
		if(o_ui.activeInHierarchy)
		{
			queuedSpins++;
			return;
		}

    // A spin still running or awaiting its award keeps the UI from being reopened.
    if(spinStarted)
    {
      return;
    }

    o_ui.SetActive(true);
    cursorObject.SetActive(true);

    titleText.text = Pipeline.instance.language.instance.roulette.title;

    if(descriptionText != null)
      descriptionText.text = Pipeline.instance.language.instance.roulette.description;

    a_intro.Trigger();
    a_intro.FinishCallback(delegate()
    {
			readyToSpin = true;
    });

		// Create Roulette Boxes
    setupRoulette();
  }

  public void outro()
  {
		// Not open or still ticking
    if(!o_ui.activeInHierarchy || spinStarted)
    {
      return;
    }

		// Cleared before the animation so no spin can start while the roulette closes.
		readyToSpin = false;

    a_outro.Trigger();
    a_outro.FinishCallback(delegate()
    {
	    o_ui.SetActive(false);

	    // Reset
	    spinStarted = false;
	    // Zeroing the velocity stops the idle rotation as well.
	    spinVelocity = 0;

	    // Destroy last boxes
	    foreach(Transform child in boxesLayer.transform)
      Destroy(child.gameObject);

	    foreach(Transform child in winnerLayer.transform)
      Destroy(child.gameObject);
    });
  }

  public void startSpinDraw()
  {
    // A spin needs all three conditions: the intro has finished, no spin is in progress and the UI
    // is open.
    if(!readyToSpin || spinStarted || !o_ui.activeInHierarchy)
    {
      return;
    }

    cursorObject.SetActive(false);

    readyToSpin = false;
    spinStarted = true;

    // Spin Roulette!
    spinVelocity = initialSpinVelocity * velocityScalar;

		// Spin Physics
    transitionDampDelta = 0;
    // Fresh random damping on each spin varies how far the wheel travels before it stops.
    dampPerSecA = UnityEngine.Random.Range(dampPerSecA_Range.x, dampPerSecA_Range.y);
    dampPerSecB = UnityEngine.Random.Range(dampPerSecB_Range.x, dampPerSecB_Range.y);
    transitionDampTime = UnityEngine.Random.Range(dampTransitionTimeRange.x, dampTransitionTimeRange.y);
  }

  public enum PrizeType
	{
		XP,
		PWR_MAG,
		PWR_ENG,
		PWR_MUL,
    PWR_SHD,
    GEM,
		LIFE,
	}

	/// <summary>
	/// Pairs a lottery ticket with its prize settings; the ticket's identifier is the lotteryDic
	/// key.
	/// </summary>
	[Serializable]
	public class PrizeProperties
	{
		public RandomLottery.LotteryTicket ticket;
		public PrizeManager.PrizeProperties prizeProperties;
	}
}
