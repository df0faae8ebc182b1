/*
 * Shows the splash screen once. When its intro animation's finish delegate runs, the splash screen
 * is hidden, the main menu is shown, the caller's callback is invoked, and Update starts fading
 * the Effects and UI mixer levels from -80 dB to 0 dB over soundFadeTime.
 */
using System;
using UnityEngine;

public class Splashscreen : MonoBehaviour
{
  public AnimHelper splashScreenIntroAnimation;
  public ParticleSystem splashParticleSystem;

  GameObject splashscreenObject;
  float soundFadeDelta;
  public float soundFadeTime = 1f;
  Action loadFinishCallback;
  float unscaledTimeTick;
  bool introVolumeIn;

  void Awake()
  {
    splashscreenObject = Pipeline.instance.uiManager.splashScreenUI;

    splashScreenIntroAnimation.Initialize(gameObject);
  }

  void Update()
  {
    if(introVolumeIn)
    {
      soundFadeDelta += Time.unscaledDeltaTime;
      // SmoothStep clamps its t, so the last frame sets exactly 0 dB; with soundFadeTime 1, half a
      // second in gives -40 dB.
      Pipesession.instance.audioMixer.SetFloat("Effects_Volume", Mathf.SmoothStep(-80, 0, soundFadeDelta / soundFadeTime));
      Pipesession.instance.audioMixer.SetFloat("UI_Volume", Mathf.SmoothStep(-80, 0, soundFadeDelta / soundFadeTime));

      if(soundFadeDelta >= soundFadeTime)
      {
        soundFadeDelta = 0;
        introVolumeIn = false;
      }
    }
  }

  public void splashScreenIntro(Action finishCallback)
  {
    // A second call while the splash screen is visible is ignored, so the callback is not
    // registered twice.
    if(splashscreenObject.activeInHierarchy)
      return;

    splashscreenObject.SetActive(true);

    splashScreenIntroAnimation.Trigger();
    splashScreenIntroAnimation.FinishCallback(delegate()
    {
      introVolumeIn = true;

      splashscreenObject.SetActive(false);
      Pipeline.instance.uiManager.mainMenuUI.SetActive(true);

      // finishCallback is invoked without a null check, so callers must pass one.
      finishCallback();
    });
  }
}
