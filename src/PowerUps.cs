/*
 * Runs a store of four power-up packages (magnet, energy, multiplier and shield) that are bought
 * with gems. powersStoreIntro shows the store and the gems banner, and readyForPurchase lets
 * purchases through from the end of the intro animation until powersStoreOutro starts. While the
 * store is active, OnGUI refreshes every label from the localized strings, the inventory and the
 * attributes, and steps the particle system on real time when the game is paused. Each purchase
 * spends career gems, extends or adds to an inventory item, saves, updates the gems banner, plays
 * a sound, awards a prize and logs an analytics event.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Analytics;

public class PowerUps : MonoBehaviour 
{
    /// <summary>
    /// Inspector settings and labels for one store item. quantityValue is the minutes added for the
    /// timed power-ups or the shields added for the shield, and priceValue is the gem cost. Each
    /// purchase plays audioSource at a random pitch within audioPitchRange.
    /// </summary>
    [System.Serializable] public class PackageProperties
    {
        public
        int
                            quantityValue         = 0;
        public
        int
                            priceValue            = 0;

        public  Text        titleText             = null;
        public  Text        quantityText          = null;
        public  Text        totalText             = null;
        public  Text        priceText             = null;
        
        public  Sprite      imageIcon             = null;

        public  AudioSource audioSource           = null;
        public  Vector2     audioPitchRange       = new Vector2(1.0f, 1.1f);
    }

    public AnimHelper       storeIntroAnimation   = null;
    public AnimHelper       storeOutroAnimation   = null;

    public Text             titleText             = null;
    public Text             descriptionText       = null;

    public ParticleSystem   particles             = null;

    public 
    PackageProperties       magnetPackage         = null;
    public
    PackageProperties       energyPackage         = null;
    public
    PackageProperties       multiplierPackage     = null;
    public
    PackageProperties       shieldPackage         = null;

    Inventory               inventory             = null;
    Career                  career                = null;
    UserInterfaceManager    uiManager             = null;

    /// <summary>
    /// Real time of the last particle step, used to work out how far to simulate while paused.
    /// </summary>
    double                  unscaledTimeTick      = 0.0;

    /// <summary>
    /// Set when the intro animation finishes and cleared when the outro starts; every purchase
    /// method returns early while it is false.
    /// </summary>
    bool                    readyForPurchase      = false;

    Attributes              attributes            = null;

    Language.Spelling.PowersStore
                            spelling              = null;


    [System.NonSerialized] public 
    GameObject              storeObject           = null;



    /// <summary>
    /// References come from the Pipesession and Pipeline singletons, so those must exist before
    /// this Awake runs; the store's strings are cached in spelling.
    /// </summary>
    void Awake()
    {
        inventory           = Pipesession.instance.inventory;
        career              = Pipesession.instance.career;
        uiManager           = Pipeline.instance.uiManager;

        storeObject         = uiManager.powerUpsStoreUI;
        attributes          = Pipeline.instance.attributes;


        storeIntroAnimation.Initialize(gameObject);
        storeOutroAnimation.Initialize(gameObject);

        spelling            = Pipeline.instance.language.instance.powersStore;
    }


    /// <summary>
    /// OnGUI can run several times a frame, once per GUI event, so the labels are rewritten on each
    /// call while the store is shown.
    /// </summary>
    void OnGUI()
    {
        if (storeObject.activeInHierarchy) {

            titleText.text 
                = spelling.storeTitle;
            descriptionText.text 
                = spelling.storeDescription;

            magnetPackage.titleText.text    
                = string.Format(spelling.magnetTitle);
            // Quantities and prices use the n0 format, which groups digits and shows no decimals,
            // so 1500 appears as 1,500 in an English culture.
            magnetPackage.quantityText.text 
                = string.Format(spelling.magnetQuantity, magnetPackage.quantityValue.ToString("n0"));
            magnetPackage.priceText.text    
                = magnetPackage.priceValue.ToString("n0");

            energyPackage.titleText.text    
                = string.Format(spelling.energyTitle);
            energyPackage.quantityText.text 
                = string.Format(spelling.energyQuantity, energyPackage.quantityValue.ToString("n0"));
            energyPackage.priceText.text    
                = energyPackage.priceValue.ToString("n0");

            multiplierPackage.titleText.text  
                = string.Format(spelling.multiplierTitle);
            multiplierPackage.quantityText.text 
                = string.Format(spelling.multiplierQuantity, multiplierPackage.quantityValue.ToString("n0"));
            multiplierPackage.priceText.text    
                = multiplierPackage.priceValue.ToString("n0");

            shieldPackage.titleText.text  
                = string.Format(spelling.shieldTitle);
            shieldPackage.quantityText.text 
                = string.Format(spelling.shieldQuantity, shieldPackage.quantityValue.ToString("n0"));
            // The shield total is the count held in inventory, while the timed power-ups below
            // show the time left.
            shieldPackage.totalText.text    
                = string.Format(spelling.shieldTotal, inventory.get(Inventory.ItemName.ShieldProtection)._int.ToString("n0"));
            shieldPackage.priceText.text    
                = shieldPackage.priceValue.ToString("n0");


            // Once the remaining seconds fall to the warning threshold or below, the label
            // switches to seconds. Otherwise it shows minutes: the difference between the item's
            // stored _date and attributes.magnetTimeSpan, floored at 0 and rounded by n0.
            if (attributes.magnetExpireSec <= attributes.secondsThresholdExpireWarning) {
                magnetPackage.totalText.text        
                        = string.Format(spelling.magnetTotalSecs, attributes.magnetExpireSec.ToString("n0"));
            }
            else {
                magnetPackage.totalText.text        
                        = string.Format(spelling.magnetTotalMins, Mathf.Max(0.0f, (float)(inventory.get(Inventory.ItemName.SuperMagnet)._date - attributes.magnetTimeSpan).TotalMinutes).ToString("n0"));
            }

            // Same seconds-or-minutes choice for energy.
            if (attributes.energyExpireSec <= attributes.secondsThresholdExpireWarning) {
                energyPackage.totalText.text        
                        = string.Format(spelling.energyTotalSecs, attributes.energyExpireSec.ToString("n0"));
            }
            else {
                energyPackage.totalText.text        
                        = string.Format(spelling.energyTotalMins, Mathf.Max(0.0f, (float)(inventory.get(Inventory.ItemName.ExtraEnergy)._date - attributes.energyTimeSpan).TotalMinutes).ToString("n0"));
            }

            if (attributes.multiplierExpireSec <= attributes.secondsThresholdExpireWarning) {
                multiplierPackage.totalText.text        
                        = string.Format(spelling.multiplierTotalSecs, attributes.multiplierExpireSec.ToString("n0"));
            }
            else {
                multiplierPackage.totalText.text        
                        = string.Format(spelling.multiplierTotalMins, Mathf.Max(0.0f, (float)(inventory.get(Inventory.ItemName.MultiplierBooster)._date - attributes.multiplierTimeSpan).TotalMinutes).ToString("n0"));
            }


            // support particlesystem in unscaled time
            if (Time.timeScale <= 0) {
                // The step is the real time since the previous call, so repeated OnGUI calls in
                // one frame each add only the time passed since the last one.
                float simulateTime = Time.realtimeSinceStartup - (float)unscaledTimeTick;
                unscaledTimeTick = Time.realtimeSinceStartup;
                particles.Simulate(simulateTime, true, false);
            }
            else {
                // While the game runs normally the timestamp is only kept current, so a pause that
                // starts later does not simulate the whole unpaused stretch at once.
                unscaledTimeTick = Time.realtimeSinceStartup;
            }

            // Emission is off while the gems store UI is active.
            particles.enableEmission = !uiManager.gemsStoreUI.activeInHierarchy;

        }
    }


    public void powersStoreIntro()
    {
        if (storeObject.activeInHierarchy) {

            return;
        }

        storeObject.SetActive(true);
        // The timestamp is reset on opening, so the first paused step does not include the time
        // since the store was last shown.
        unscaledTimeTick = Time.realtimeSinceStartup;
        storeIntroAnimation.Trigger();
        storeIntroAnimation.FinishCallback(delegate { readyForPurchase = true; });


        // The gems banner opens with the store, so the balance is visible while buying.
        Pipeline.instance.gems.gemsBannerIntro();
        Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 1.1f);


        Analytics.CustomEvent("powersStore");
    }

    public void powersStoreOutro()
    {
        if (!storeObject.activeInHierarchy) {

            return;
        }

        // Purchases stop as soon as the outro starts, before the store is deactivated.
        readyForPurchase = false;

        storeOutroAnimation.Trigger();
        storeOutroAnimation.FinishCallback(delegate { storeObject.SetActive(false); } );


        Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 0.7f);
    }



    /// <summary>
    /// Checks the gem balance against the price, then spends the gems and adds quantityValue
    /// minutes to the SuperMagnet item's _date; new System.TimeSpan(0, minutes, 0) takes hours,
    /// minutes and seconds.
    /// </summary>
    public void purchaseMagnetPowerUp()
    {
        if (!readyForPurchase) {
            return;
        }

        if ((int)career.gems.Value >= magnetPackage.priceValue) {

            career.gems.Value -= magnetPackage.priceValue;
            inventory.get(Inventory.ItemName.SuperMagnet)._date += new System.TimeSpan(0, magnetPackage.quantityValue, 0);

            // State is saved straight after the gems and the item change, before the display
            // effects and the prize award.
            Pipeline.instance.saveManager.save();


            // The banner's displayed balance is lowered by the same price and bumped with a bing.
            Pipeline.instance.gems.gemsDisplayBalance -= magnetPackage.priceValue;
            Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);


            magnetPackage.audioSource.pitch = Random.Range(magnetPackage.audioPitchRange.x, magnetPackage.audioPitchRange.y);
            magnetPackage.audioSource.Play();


            PrizeManager.PrizeProperties prizeProperties
                                                = new PrizeManager.PrizeProperties();
            prizeProperties.iconSprite          = magnetPackage.imageIcon;
            prizeProperties.particleSystem      = true;
            prizeProperties.prizeType           = PrizeManager.PrizeType.PWR_MAGNET;
            prizeProperties.prizeValue          = magnetPackage.quantityValue;
            // The prize carries the package icon, type and quantity, and asks for a particle
            // effect.
            Pipeline.instance.prizeManager.award(prizeProperties, null, false);


            // analytics, cause im nosy
            Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Magnet)._int += 1;
            Analytics.CustomEvent("magnetPowerUp", new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"total" , Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Magnet)._int},
                });

            // Saved again so the analytics counter incremented above is stored too.
            Pipeline.instance.saveManager.save();
        }
        else {

            // With too few gems, nothing is spent and the gems banner pulses instead.
            Pipeline.instance.gems.gemsBannerPulse();
        }
    }

    /// <summary>
    /// Same steps as the magnet purchase, applied to the ExtraEnergy item.
    /// </summary>
    public void purchaseEnergyPowerUp()
    {
        if (!readyForPurchase) {
            return;
        }

        if ((int)career.gems.Value >= energyPackage.priceValue) {

            career.gems.Value -= energyPackage.priceValue;
            inventory.get(Inventory.ItemName.ExtraEnergy)._date += new System.TimeSpan(0, energyPackage.quantityValue, 0);

            Pipeline.instance.saveManager.save();


            Pipeline.instance.gems.gemsDisplayBalance -= energyPackage.priceValue;
            Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);


            energyPackage.audioSource.pitch = Random.Range(energyPackage.audioPitchRange.x, energyPackage.audioPitchRange.y);
            energyPackage.audioSource.Play();

            
            PrizeManager.PrizeProperties prizeProperties
                                                = new PrizeManager.PrizeProperties();
            prizeProperties.iconSprite          = energyPackage.imageIcon;
            prizeProperties.particleSystem      = true;
            prizeProperties.prizeType           = PrizeManager.PrizeType.PWR_ENERGY;
            prizeProperties.prizeValue          = energyPackage.quantityValue;
            Pipeline.instance.prizeManager.award(prizeProperties, null, false);


            // During a run the purchase also takes effect at once: maximum energy becomes 3 and
            // energy is refilled to it.
            if (uiManager.gameStarted) {
                attributes.maxEnergy    = 3;
                attributes.energy       = attributes.maxEnergy;
            }



            // analytics, cause im nosy
            Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Energy)._int += 1;
            Analytics.CustomEvent("energyPowerUp", new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"total" , Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Energy)._int},
                });

            Pipeline.instance.saveManager.save();
        }
        else {

            Pipeline.instance.gems.gemsBannerPulse();
        }
    }

    /// <summary>
    /// Same steps as the magnet purchase, applied to the MultiplierBooster item.
    /// </summary>
    public void purchaseMultiplierPowerUp()
    {
        if (!readyForPurchase) {
            return;
        }

        if ((int)career.gems.Value >= multiplierPackage.priceValue) {

            career.gems.Value -= multiplierPackage.priceValue;
            inventory.get(Inventory.ItemName.MultiplierBooster)._date += new System.TimeSpan(0, multiplierPackage.quantityValue, 0);

            Pipeline.instance.saveManager.save();


            Pipeline.instance.gems.gemsDisplayBalance -= multiplierPackage.priceValue;
            Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);


            multiplierPackage.audioSource.pitch = Random.Range(multiplierPackage.audioPitchRange.x, multiplierPackage.audioPitchRange.y);
            multiplierPackage.audioSource.Play();


            PrizeManager.PrizeProperties prizeProperties
                                                = new PrizeManager.PrizeProperties();
            prizeProperties.iconSprite          = multiplierPackage.imageIcon;
            prizeProperties.particleSystem      = true;
            prizeProperties.prizeType           = PrizeManager.PrizeType.PWR_MULTIPLIER;
            prizeProperties.prizeValue          = multiplierPackage.quantityValue;
            Pipeline.instance.prizeManager.award(prizeProperties, null, false);


            // analytics, cause im nosy
            Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Multiplier)._int += 1;
            Analytics.CustomEvent("multiplierPowerUp", new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"total" , Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Multiplier)._int},
                });

            Pipeline.instance.saveManager.save();
        }
        else {

            Pipeline.instance.gems.gemsBannerPulse();
        }
    }

    public void 
    purchaseShieldPowerUp()
    {
        if (!readyForPurchase) {
            return;
        }

        if ((int)career.gems.Value >= shieldPackage.priceValue) {

            career.gems.Value -= shieldPackage.priceValue;
            // Shields are a count rather than a time, so quantityValue is added to the item's
            // _int.
            inventory.get(Inventory.ItemName.ShieldProtection)._int += shieldPackage.quantityValue;

            Pipeline.instance.saveManager.save();


            Pipeline.instance.gems.gemsDisplayBalance -= shieldPackage.priceValue;
            Pipeline.instance.gems.gemsBalanceTextBing.bing(true, true);


            shieldPackage.audioSource.pitch = Random.Range(shieldPackage.audioPitchRange.x, shieldPackage.audioPitchRange.y);
            shieldPackage.audioSource.Play();


            PrizeManager.PrizeProperties prizeProperties
                                                = new PrizeManager.PrizeProperties();
            prizeProperties.iconSprite          = shieldPackage.imageIcon;
            prizeProperties.particleSystem      = true;
            prizeProperties.prizeType           = PrizeManager.PrizeType.PWR_SHIELD;
            prizeProperties.prizeValue          = shieldPackage.quantityValue;
            Pipeline.instance.prizeManager.award(prizeProperties, null, false);


            // analytics, cause im nosy
            Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Sheild)._int += 1;
            Analytics.CustomEvent("shieldPowerUp", new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"total" , Pipesession.instance.inventory.get(Inventory.ItemName.Anal_Pwr_Sheild)._int},
                });

            Pipeline.instance.saveManager.save();
        }
        else {

            Pipeline.instance.gems.gemsBannerPulse();
        }
    }
}
