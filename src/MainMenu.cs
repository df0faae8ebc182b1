/*
 * Shows the main menu with its intro animation and hides it with its outro; Awake takes the menu
 * object from the UI manager.
 */
using UnityEngine.UI;
using UnityEngine;

public class MainMenu : MonoBehaviour 
{

    public AnimHelper       introAnimation      = null;
    public AnimHelper       outroAnimation      = null;

    GameObject              mainMenuObject      = null;




    void Awake()
    {
        mainMenuObject     = Pipeline.instance.uiManager.mainMenuUI;

        introAnimation.Initialize(gameObject);
        outroAnimation.Initialize(gameObject);
    }



    public void intro()
    { 
        mainMenuObject.SetActive(true);
        introAnimation.Trigger();
    }

    public void outro()
    { 
        if (!mainMenuObject.activeInHierarchy) {
            return;
        }

        outroAnimation.Trigger();
        // Deactivation waits for the outro animation to finish.
        outroAnimation.FinishCallback(delegate { mainMenuObject.SetActive(false); });
    }
}
