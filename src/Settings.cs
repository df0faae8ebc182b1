/*
 * Drives the settings panel and its credits sub-panel. intro and outro animate o_banner, and while
 * the panel is visible OnGUI refreshes its labels and on/off sprites from the saved settings. Each
 * toggle flips one setting, saves, and sends all three flags to Analytics. readyForUse is set only
 * when the intro animation finishes and cleared when the outro starts, so the toggles, the credits
 * button and the link button do nothing while the panel animates or is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class Settings : MonoBehaviour
{
  public AnimHelper a_intro;
  public AnimHelper a_outro;

  public Text titleText;
  public Text muteSoundText;
  public Text muteMusicText;
  public Text toggleVibrationText;
  public Text creditsText;
  public Image soundButtonImage;
  public Image musicButtonImage;
  public Image vibrationButtonImage;
  public Sprite onSprite;
  public Sprite offSprite;
  public ScrollRect creditsScroller;

  [Header("Credits")]
  public AnimHelper a_creditsIntro;
  public AnimHelper a_creditsOutro;

  GameObject o_banner;
  GameObject o_credits;
  /// <summary>
  /// Fetched once in Awake and read by OnGUI for every label.
  /// </summary>
  Language.Spelling.Options spelling;
  bool readyForUse;

  void Awake()
  {
    o_banner = Pipeline.instance.uiManager.settingsUI;
    o_credits = Pipeline.instance.uiManager.creditsUI;

    a_intro.Initialize(gameObject);
		a_outro.Initialize(gameObject);

    a_creditsIntro.Initialize(gameObject);
		a_creditsOutro.Initialize(gameObject);

    spelling = Pipeline.instance.language.instance.options;
  }

  /// <summary>
  /// OnGUI can run several times per frame; rewriting every text and sprite each time keeps the
  /// panel in step with settings changed elsewhere.
  /// </summary>
  void OnGUI()
  {
    if(o_banner.activeInHierarchy)
    {
      titleText.text = spelling.title;
      muteSoundText.text = spelling.muteSound;
      muteMusicText.text = spelling.muteMusic;
      toggleVibrationText.text = spelling.toggleVibration;

      soundButtonImage.sprite = (Pipesession.instance.settings.sfx.Value ? onSprite : offSprite);
      musicButtonImage.sprite = (Pipesession.instance.settings.music.Value ? onSprite : offSprite);
      vibrationButtonImage.sprite = (Pipesession.instance.settings.vibration.Value ? onSprite : offSprite);

      creditsText.text = spelling.credits;
    }
  }

  public void intro()
  {
    o_banner.SetActive(true);

    a_intro.Trigger();
    a_intro.FinishCallback(delegate()
    {
      readyForUse = true;
    });

    Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 1.1f, 0);
  }

  public void outro()
  {
    // Closing a panel that is not showing does nothing, so no outro animation or sound plays for
    // it.
    if(!o_banner.activeInHierarchy)
      return;

    readyForUse = false;

    a_outro.Trigger();
    a_outro.FinishCallback(delegate()
    {
      o_banner.SetActive(false);
    });

    Pipeline.instance.soundManager.playSound("ui_swoosh", 1, 0.7f, 0);
  }

  public void toggleSound()
  {
    if(!o_banner.activeInHierarchy || !readyForUse)
      return;

    // The mute state comes from the mixer, not the saved flag. A level at or below -80 dB counts
    // as muted, and unmuting restores the sound manager's maximum master level.
    float curValue;
    Pipesession.instance.audioMixer.GetFloat("Master_Volume", out curValue);

    if(curValue <= -80)
    {
      Pipesession.instance.audioMixer.SetFloat("Master_Volume", Pipeline.instance.soundManager.maxMixerMasterVolume);
      Pipesession.instance.settings.sfx.Value = true;
    }
    else
    {
      Pipesession.instance.audioMixer.SetFloat("Master_Volume", -80f);
      Pipesession.instance.settings.sfx.Value = false;
    }

    // Saved right after the flag changes so the choice is kept across sessions.
    Pipeline.instance.saveManager.save();

    // All three flags go into each event, so every event is a complete snapshot of the settings.
    Analytics.CustomEvent("settings", new Dictionary<string, object>
    {
      { "sound", Pipesession.instance.settings.sfx.Value },
      { "music", Pipesession.instance.settings.music.Value },
      { "vib", Pipesession.instance.settings.vibration.Value }
    });
  }

  public void toggleMusic()
  {
    if(!o_banner.activeInHierarchy || !readyForUse)
      return;

    float curValue;
    Pipesession.instance.audioMixer.GetFloat("Music_Volume", out curValue);

    // Same -80 dB test as toggleSound, applied to the music channel and its own maximum level.
    if(curValue <= -80)
    {
      Pipesession.instance.audioMixer.SetFloat("Music_Volume", Pipeline.instance.soundManager.maxMixerMusicVolume);
      Pipesession.instance.settings.music.Value = true;

      Pipesession.instance.music.soundToggleTest();
    }
    else
    {
      Pipesession.instance.audioMixer.SetFloat("Music_Volume", -80f);
      Pipesession.instance.settings.music.Value = false;
    }

    Pipeline.instance.saveManager.save();

    Analytics.CustomEvent("settings", new Dictionary<string, object>
    {
      { "sound", Pipesession.instance.settings.sfx.Value },
      { "music", Pipesession.instance.settings.music.Value },
      { "vib", Pipesession.instance.settings.vibration.Value }
    });
  }

  public void toggleVibration()
  {
    if(!o_banner.activeInHierarchy || !readyForUse)
      return;

    // Vibration has no mixer channel; only the saved flag is flipped.
    Pipesession.instance.settings.vibration.Value = !Pipesession.instance.settings.vibration.Value;

    Pipeline.instance.saveManager.save();

    Analytics.CustomEvent("settings", new Dictionary<string, object>
    {
      { "sound", Pipesession.instance.settings.sfx.Value },
      { "music", Pipesession.instance.settings.music.Value },
      { "vib", Pipesession.instance.settings.vibration.Value }
    });
  }

  public void creditsIntro()
  {
    if(!o_banner.activeInHierarchy || !readyForUse)
      return;

    // Opens only from a ready, visible settings panel; creditsOutro checks only that credits are
    // showing.
    o_credits.SetActive(true);

    a_creditsIntro.Trigger();
    a_creditsIntro.FinishCallback(delegate()
    {
    });

    // A vertical normalized position of 1 is the top, so the credits always open scrolled to the
    // start.
    creditsScroller.verticalNormalizedPosition = 1f;
  }

  public void creditsOutro()
  {
    if(!o_credits.activeInHierarchy)
      return;

    a_creditsOutro.Trigger();
    a_creditsOutro.FinishCallback(delegate()
    {
      o_credits.SetActive(false);
    });
  }

  public void openFollowQuarevexTwitter()
  {
    // Guarded like the other buttons, so the external link opens only from a ready, visible panel.
    if(!o_banner.activeInHierarchy || !readyForUse)
      return;

    Application.OpenURL("http://twitter.com/example_studio");
  }
}
