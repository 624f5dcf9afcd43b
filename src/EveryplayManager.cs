using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Crystal;

/// <summary>
/// Connects game events to Everyplay. Recording starts only when the static Record flag is set;
/// nothing in this class sets it.
/// </summary>
public class EveryplayManager : MonoBehaviour
{
  public static bool Record = false;
  static bool FaceCamCoordsSet = false;
  public static bool FaceCam { get; private set; }
  public static int ScreenMin { get; private set; } // Minimum of device {width, height}
  public static int RefResMin { get; private set; } // Minimum of {width, height} - Game draws to this resolution so it will be the minimum of the device's {width, height}, too


  void Start()
  {
    // These are computed once, in Start. Taking the minimum makes them independent of orientation:
    // 1920x1080 and 1080x1920 both give 1080.
    ScreenMin = Mathf.Min(Screen.width, Screen.height);
    RefResMin = Mathf.Min((int)MainCanvas.RefRes.x, (int)MainCanvas.RefRes.y);
  }


  void OnEnable()
  {
    // EventManager events are static. Unsubscribing in OnDisable keeps a disabled or destroyed
    // manager from still being called.
    EventManager.OnPlay += StartRecording;
    EventManager.OnKnockout += CreateThumbnails;
    EventManager.OnGameOver += StopRecording;
  }


  void OnDisable()
  {
    EventManager.OnPlay -= StartRecording;
    EventManager.OnKnockout -= CreateThumbnails;
    EventManager.OnGameOver -= StopRecording;
  }


  void StartRecording()
  {
    if (Record)
    {
      Everyplay.StartRecording();
    }
  }


  public static void PauseRecording()
  {
    Everyplay.PauseRecording();
  }


  public static void ResumeRecording()
  {
    Everyplay.ResumeRecording();
  }


  public static bool IsRecording()
  {
      return Everyplay.IsRecording();
  }


    public static bool IsPaused()
    {
        return Everyplay.IsPaused();
    }

  void CreateThumbnails()
  {
    StartCoroutine(CaptureThumbnails());
  }


  IEnumerator CaptureThumbnails()
  {
    int captures = 0;
    // At most 4 thumbnails, 0.5s apart, so they span about 1.5s. The loop stops early if the
    // recording ends.
    while (captures < 4 && Everyplay.IsRecording())
    {
      Everyplay.TakeThumbnail();
      captures++;
      LogWrap.Log(LogCat.Game, "Everyplay captured a thumbnail");
      yield return new WaitForSeconds(0.5f);
    }
  }


  void StopRecording()
  {
    // IsRecording is also checked, so a game over without an active recording does not stop
    // anything or open the sharing modal.
    if (Record && Everyplay.IsRecording())
    {
      Everyplay.StopRecording();
      Everyplay.ShowSharingModal();
    }
  }


  /***********************************************************/


  public static void ShowSharingModal()
  {
    Everyplay.ShowSharingModal();
  }

  /// <summary>
  /// Determines whether this instance is supported. This will return false on Xiaomi.
  /// </summary>
  /// <returns><c>true</c> if this instance is supported; otherwise, <c>false</c>.</returns>
  public static bool IsSupported()
  {
    return Everyplay.IsSupported() && !Settings.Xiaomi;
  }

  /// <summary>
  /// Determines whether Everyplay recording is supported.
  /// </summary>
  /// <returns><c>true</c> if this instance is rec supported; otherwise, <c>false</c>.</returns>
  public static bool IsRecSupported()
  {
    return Everyplay.IsRecordingSupported();
  }
}
