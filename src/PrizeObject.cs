/*
 * Handles a single prize card. intro shows it; claim hides it, removes it from the prize manager's
 * prizeObjects list, runs the optional callback and destroys the object five seconds later. When
 * an outro animator is set, those steps wait for the outro to finish; otherwise they run at once.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class PrizeObject : MonoBehaviour 
{
    
    public AnimHelper       a_intro                 = null;
    public AnimHelper       a_outro                 = null;

    public Image            imageIcon               = null;
    public GameObject       particlesObject         = null;
    public ParticleSystem   particles               = null;
    public Button           claimButton             = null;
    public Text             titleText               = null;
    public Text             descriptionText         = null;
    public Text             buttonText              = null;

    public AudioSource      prizeAudioSource        = null;

    [NonSerialized] public 
    System.Action           callback                = null;



    void Awake()
    {
        // Animations without an animator are skipped here, and claim checks the outro's animator
        // again before using it.
        if (a_intro.animator != null) {
            a_intro.Initialize(gameObject); 
        }

        if (a_outro.animator != null) {
            a_outro.Initialize(gameObject);
        }
    }


    public void intro()
    { 
        gameObject.SetActive(true);
        a_intro.Trigger();
    }

    public void claim()
    { 
        // Claiming an inactive card does nothing, so a card that is already hidden is not removed
        // or called back a second time.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (a_outro.animator != null) {

            a_outro.Trigger();
            a_outro.FinishCallback(delegate {
                gameObject.SetActive(false);

                Pipeline.instance.prizeManager.prizeObjects.Remove(gameObject);

                if (callback != null) {
                    callback();
                }


                Destroy(gameObject, 5);
            });
        }
        else {
            gameObject.SetActive(false);

            Pipeline.instance.prizeManager.prizeObjects.Remove(gameObject);

            if (callback != null) {
                callback();
            }


            Destroy(gameObject, 5);
        }
    }
}
