// Stand-in for the Everyplay SDK, which records gameplay video and shares it: it keeps whether it
// records and whether it is paused, counts thumbnails, and logs what it does. Supported here.
using UnityEngine;

public static class Everyplay
{
  static bool recording, paused;
  public static int Thumbnails { get; private set; }

  public static bool IsSupported() => true;
  public static bool IsRecordingSupported() => true;
  public static bool IsRecording() => recording;
  public static bool IsPaused() => paused;

  public static void StartRecording()
  {
    recording = true;
    paused = false;
    Debug.Log("Everyplay: recording started");
  }

  public static void StopRecording()
  {
    recording = paused = false;
    Debug.Log("Everyplay: recording stopped");
  }

  public static void PauseRecording()
  {
    paused = recording;
    Debug.Log("Everyplay: recording paused");
  }

  public static void ResumeRecording()
  {
    paused = false;
    Debug.Log("Everyplay: recording resumed");
  }

  public static void TakeThumbnail()
  {
    Thumbnails++;
    Debug.Log("Everyplay: thumbnail taken");
  }

  public static void ShowSharingModal()
  {
    Debug.Log("Everyplay: sharing modal shown");
  }
}
