/*
 * Plays a shared click sound when the sibling Button is clicked or the sibling Toggle changes,
 * adding listeners in OnEnable and removing them in OnDisable. A Button takes priority, so a
 * Toggle on the same object gets no sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Reborn.Sound;
using UnityEngine.Events;

public class DefaultButtonSound : MonoBehaviour
{
  /// <summary>
  /// Loaded lazily from Resources on first use and shared by every instance.
  /// </summary>
  private static AudioClip defaultAudioClip;

  private float secondsOfDiference;
  /// <summary>
  /// Static, so the 0.1-second guard spans all instances: a second click on any button within that
  /// time stays silent.
  /// </summary>
  private static float lastReproduceSecond;

  void OnEnable()
  {
    // If there is a Unity Toggle script, we need to configure the OnvalueChanged at OnEnable
    if (GetComponent<Button>() != null)
    {
      GetComponent<Button>().onClick.AddListener(OnClickButton);
    }
    else if (GetComponent<Toggle>() != null)
    {
      GetComponent<Toggle>().onValueChanged.AddListener(OnToggleValueChange);
    }
  }

  void OnDisable()
  {
    // If there is a Unity Toggle script, we need to remove the OnvalueChanged at OnDisable
    if (GetComponent<Button>() != null)
    {
      GetComponent<Button>().onClick.RemoveListener(OnClickButton);
    }
    else if (GetComponent<Toggle>() != null)
    {
      GetComponent<Toggle>().onValueChanged.RemoveListener(OnToggleValueChange);
    }
  }

  void OnClickButton()
  {
    secondsOfDiference = Time.unscaledTime - lastReproduceSecond;
    // Clicks at 2.00 and 2.05 seconds give a difference of 0.05, so the second is skipped and
    // lastReproduceSecond stays 2.00. Unscaled time keeps the guard working when timeScale is
    // zero.
    if (secondsOfDiference < 0.1)
    {
      return;
    }
    lastReproduceSecond = Time.unscaledTime;

    if (defaultAudioClip == null)
    {
      defaultAudioClip = Resources.Load("GeneralClick") as AudioClip;
    }
    SoundManager.Instance.Play2DSound(defaultAudioClip, SoundManager.SoundMangerAudiomixers.Ui);
  }

  void OnToggleValueChange(bool success)
  {
    // The value argument is ignored, so turning the toggle on or off plays the same sound.
    secondsOfDiference = Time.unscaledTime - lastReproduceSecond;
    if (secondsOfDiference < 0.1)
    {
      return;
    }
    lastReproduceSecond = Time.unscaledTime;

    if (defaultAudioClip == null)
    {
      defaultAudioClip = Resources.Load("GeneralClick") as AudioClip;
    }
    SoundManager.Instance.Play2DSound(defaultAudioClip, SoundManager.SoundMangerAudiomixers.Ui);
  }
}
