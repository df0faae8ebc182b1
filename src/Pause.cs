/*
 * Shows and hides the pause menu and its restart confirmation pop-up, each with its own intro and
 * outro animations. Awake takes both objects from the UI manager. popUpIntro sets
 * allowRestartToMenu once the pop-up's intro finishes, and popUpOutro clears it.
 */
using UnityEngine.UI;
using UnityEngine;

public class Pause : MonoBehaviour 
{

    public AnimHelper       pauseIntroAnimation   = null;
    public AnimHelper       pauseOutroAnimation   = null;

    public AnimHelper       quitPopupIntroAnimation= null;
    public AnimHelper       quitPopupOutroAnimation= null;

    public Text             popUpDescriptionText  = null;
    public Text             popUpYesText          = null;
    public Text             popUpNoText           = null;

    GameObject              pauseObject           = null;
    GameObject              popUpObject           = null;

    [System.NonSerialized] public bool
                            allowRestartToMenu    = false;


    void Awake()
    {
        pauseObject = Pipeline.instance.uiManager.pauseMenuUI;
        popUpObject = Pipeline.instance.uiManager.restartPopUpUI;

        pauseIntroAnimation.Initialize(gameObject);
        pauseOutroAnimation.Initialize(gameObject);

        quitPopupIntroAnimation.Initialize(gameObject);
        quitPopupOutroAnimation.Initialize(gameObject);
    }

    public void pauseIntro()
    {
        pauseObject.SetActive(true);
        pauseIntroAnimation.Trigger();
    }

    public void pauseOutro()
    {
        if (!pauseObject.activeInHierarchy) {
            return;
        }

        pauseOutroAnimation.Trigger();
        pauseOutroAnimation.FinishCallback(delegate { pauseObject.SetActive(false); } );

        // Closing the pause menu also puts the player's fling jump force back to its initial
        // value.
        Pipeline.instance.player.flingJump.force = Pipeline.instance.player.flingJump.initialForce;
    }


    public void popUpIntro()
    {
        popUpObject.SetActive(true);
        quitPopupIntroAnimation.Trigger();
        // The flag is set when the intro animation finishes, not when the pop-up first appears.
        quitPopupIntroAnimation.FinishCallback(delegate { 
            allowRestartToMenu = true; 
        });

        // The pop-up's texts come from the current language's pause strings each time it opens.
        popUpDescriptionText.text = Pipeline.instance.language.instance.pause.restartDescription;
        popUpYesText.text = Pipeline.instance.language.instance.pause.yesButtonText;
        popUpNoText.text = Pipeline.instance.language.instance.pause.noButtonText;
    }


    public void popUpOutro()
    {
        if (!popUpObject.activeInHierarchy) {
            return;
        }

        // Cleared before the outro plays, so it stays false for the whole closing animation.
        allowRestartToMenu = false;

        quitPopupOutroAnimation.Trigger();
        quitPopupOutroAnimation.FinishCallback(delegate { popUpObject.SetActive(false); } );
    }
}
