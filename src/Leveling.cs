/*
 * Drives the level banner: it shows the player's level, the candy needed at that level, a
 * level-band tint and the rank icon. Awake caches the banner object and career from the Pipeline
 * and Pipesession singletons and gives the fill bar its own shine material. bannerIntro reads the
 * career level and rank and passes them to syncRank and syncLevel. bannerOutro hides the banner
 * once its outro animation ends.
 */
using UnityEngine.UI;
using UnityEngine;
using System;


public class Leveling : MonoBehaviour 
{

    /// <summary>
    /// Inspector entry for one rank; its index in ranks is the rank number that syncRank looks up.
    /// </summary>
    [System.Serializable] public class Rank
    {
        public Sprite       iconSprite            = null;
        public int          minScore              = 0;
    }
    /// <summary>
    /// One colour band: syncLevel applies its text, outline and shadow colours to any level at or
    /// above minLevel.
    /// </summary>
    [System.Serializable] public class LevelColor
    {
        public int          minLevel              = 0;
        public Color        textColor             = Color.white;
        public Color        outlineColor          = Color.white;
        public Color        shadowColor           = Color.white;
    }
    [System.Serializable] public class PrizeProperties
    {
        public int          level                 = 0;
        public PrizeManager.PrizeProperties 
                            prizeProperties       = null;
    }


    public 
    Rank[]                  ranks                 = null;
    public int              maxLevel              = 75;
    public int              rankUpMinStreak       = 4;
    public int              rankDownMinStreak     = 10;


    [Header("Banner")]
    public AnimHelper       a_b_intro             = null;
    public AnimHelper       a_b_outro             = null;

    public Text             b_xpText              = null;
    public Text             b_levelText           = null;
    public Outline          b_levelOutline        = null;
    public Shadow            b_levelShadow         = null;
    public TextBing         b_levelTextBing       = null;
    public Image            b_fillBarImage        = null;
    public Image            b_rankIconImage       = null;
    public ImageBing        b_rankIconBing        = null;
    [System.NonSerialized] public float             
                            b_fillBarShineSwipeDelta 
                                                  = 0.0f;
    public float            b_fillBarShineSwipeTime 
                                                  = 2.0f;
    public float            b_fillBarShineBrightness
                                                  = 0.5f;
    public float            b_fillBarShineThickness
                                                  = 0.4f;
    [System.NonSerialized] public Material        
                            b_fillBarShineMaterial
                                                  = null;
    [System.NonSerialized] public int             
                            b_fillBarShineMaterialSwipeId
                                                  = -1;



    GameObject              o_banner              = null;
    Career                  career                = null;
    int                     b_rank                = 0;



    /// <summary>
    /// Valid rank indices run from 0 to maxRank - 1, which is the range syncRank accepts.
    /// </summary>
    public int maxRank
    {
        get {
            return ranks.Length;
        }
    }



    void Awake()
    {
        o_banner = Pipeline.instance.uiManager.levelingBannerUI;
        career   = Pipesession.instance.career;

        a_b_intro.Initialize(gameObject); 
        a_b_outro.Initialize(gameObject);


        // The property ID is cached, and a new material is built from spriteUtil and assigned to
        // the fill bar, so the shine values below are set on that image's own material, with the
        // swipe starting at 0.
        b_fillBarShineMaterialSwipeId 
                = Shader.PropertyToID("_ShineSwipe");
        b_fillBarShineMaterial 
                = new Material(Pipeline.instance.spriteUtil);
        b_fillBarShineMaterial.SetFloat("_ShineSwipe", 0.0f);
        b_fillBarShineMaterial.SetFloat("_ShineThickness", b_fillBarShineThickness);
        b_fillBarShineMaterial.SetFloat("_ShineBrightness", b_fillBarShineBrightness);
        b_fillBarImage.material 
                = b_fillBarShineMaterial;
    }


    /// <summary>
    /// The level is clamped to 1..maxLevel, then the result is level + round(level * 1.5) +
    /// round((level / 4)^2). For level 10 that is 10 + 15 + round(6.25) = 31. Levels of 0 or below
    /// cost the same as level 1.
    /// </summary>
    public int candyRequirement(int AtLevel)
    {
        int clampedLevel = Mathf.Clamp(AtLevel, 1, maxLevel);

        return clampedLevel + Mathf.RoundToInt(clampedLevel * 1.5f) 
                  + Mathf.RoundToInt(Mathf.Pow(clampedLevel * 0.25f, 2));
    }



    public void bannerIntro(bool hideLives=false)
    {
        // An open banner returns here, so a second call neither restarts the intro nor empties the
        // fill bar again.
        if (o_banner.activeInHierarchy) {
            return;
        }

        o_banner.SetActive(true);
        a_b_intro.Trigger();

        int currentLevel = (int)career.level.Value;
        b_levelText.text = currentLevel.ToString();

        int req = candyRequirement(currentLevel);
        b_xpText.text = "Candy / " + req.ToString("n0");

        b_fillBarImage.fillAmount = 0.0f;

        syncRank((int)career.rank.Value);
        syncLevel((int)career.level.Value);
    }

    public void bannerOutro()
    {
        if (!o_banner.activeInHierarchy) {
            return;
        }

        a_b_outro.Trigger();
        // The banner is deactivated only after the outro animation reports finished, so it stays
        // visible while it animates out.
        a_b_outro.FinishCallback(delegate { o_banner.SetActive(false); });
    }


    public void syncRank(int Rank)
    {
        // The rank is stored even when it is out of range. Only an index inside ranks changes the
        // icon; otherwise the previous sprite stays.
        b_rank = Rank;

        if (b_rank >= 0 && b_rank < ranks.Length) {
            b_rankIconImage.sprite = ranks[b_rank].iconSprite;
        }
    }


    public LevelColor[]     levelColors           = null;
    public void syncLevel(int level)
    {
        // Every band is checked and each match overwrites the colours, so the last matching entry
        // wins. With bands at 0, 10 and 25 in that order, level 12 gets the band at 10. If no band
        // matches, the colours stay as they were.
        for (int i = 0; i < levelColors.Length; ++i) {
            if (level >= levelColors[i].minLevel) {
                b_levelText.color = levelColors[i].textColor;
                b_levelOutline.effectColor = levelColors[i].outlineColor;
                b_levelShadow.effectColor = levelColors[i].shadowColor;
            }
        }
    }
}
