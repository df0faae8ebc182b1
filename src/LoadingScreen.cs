/*
 * Shows and hides a full-screen loading panel while fading the Effects_Volume and UI_Volume mixer
 * parameters. loadingIntro fades sound out and loadingOutro fades it back in. Each stores a
 * callback that Update runs once both the fade and the animation have finished. Update also
 * scrolls the background on unscaled time, so both keep running while the game is paused.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class LoadingScreen : MonoBehaviour 
{           
    public AnimHelper
                            loadingIntroAnimation = null;
    public AnimHelper
                            loadingOutroAnimation = null;

    public GameObject
                            loadingscreenObject   = null;

    public RawImage         backgroundImage        = null;
    public float            backgroundScrollSpeed  = 1.0f;

    public float            soundFadeTime          = 1.0f;
    private float           soundFadeDelta        = 0.0f;

    System.Action           loadFinishCallback    = null; 
    bool                    animFinished          = false;
    bool                    volumeIn              = false;
    float                   unscaledTimeTick      = 0.0f;



    void Awake()
    {
        loadingIntroAnimation.Initialize(gameObject);
        loadingOutroAnimation.Initialize(gameObject);
    }


	void Update()
    {
        if (loadFinishCallback != null) {
            // Fade progress uses unscaled time, and SmoothStep clamps the ratio. With
            // soundFadeTime at 1, the volume sits at -40 dB after 0.5 s and holds the end value
            // once 1 s has passed.
            soundFadeDelta += Time.unscaledDeltaTime;

            if (volumeIn) {
                Pipesession.instance.audioMixer.SetFloat("Effects_Volume", Mathf.SmoothStep(-80.0f, 0.0f, soundFadeDelta / soundFadeTime));
                Pipesession.instance.audioMixer.SetFloat("UI_Volume", Mathf.SmoothStep(-80.0f, 0.0f, soundFadeDelta / soundFadeTime));
            }
            else {
                Pipesession.instance.audioMixer.SetFloat("Effects_Volume", Mathf.SmoothStep(0.0f, -80.0f, soundFadeDelta / soundFadeTime));
                Pipesession.instance.audioMixer.SetFloat("UI_Volume", Mathf.SmoothStep(0.0f, -80.0f, soundFadeDelta / soundFadeTime));
            }

            // The callback fires only when the fade time has passed and the animation has reported
            // finished. The state is cleared before the call, so it fires once and a callback that
            // starts the next intro or outro keeps that one's state.
            if (soundFadeDelta >= soundFadeTime && animFinished)
            {
                System.Action callback = loadFinishCallback;

                animFinished      = false;
                soundFadeDelta = 0.0f;
                loadFinishCallback  = null;

                callback();
            }
        }


        if (loadingscreenObject.activeInHierarchy) {

            // Only the x offset of the UV rect moves, by backgroundScrollSpeed per real second, so
            // the texture scrolls sideways.
            backgroundImage.uvRect = new Rect(backgroundImage.uvRect.x + (Time.unscaledDeltaTime * backgroundScrollSpeed), backgroundImage.uvRect.y, backgroundImage.uvRect.width, backgroundImage.uvRect.height);

        }
    }


    public void loadingIntro(System.Action finishCallback)
    {
        // A call while the panel is already up is ignored, and the callback already pending is
        // kept.
        if (loadingscreenObject.activeInHierarchy) {
            return;
        }


        loadingscreenObject.SetActive(true);

        // The scroll offset is reset so each intro starts from the same background position.
        backgroundImage.uvRect = new Rect(0, 0, 1, 1);


        loadingIntroAnimation.Trigger();
        loadingIntroAnimation.FinishCallback(delegate { animFinished = true; });
        loadFinishCallback = finishCallback;
        volumeIn = false;
    }

    public void loadingOutro(System.Action finishCallback)
    {
        loadingscreenObject.SetActive(true);

        loadingOutroAnimation.Trigger();
        loadingOutroAnimation.FinishCallback(delegate { animFinished = true; });
        // The caller's callback is wrapped so the panel is deactivated just before it runs.
        loadFinishCallback = delegate {
            loadingscreenObject.SetActive(false);
            finishCallback();
        };
        volumeIn = true;
    }
}
