using UnityEngine;
using Crystal;

/// <summary>
/// Requests runtime permissions and records whether they were granted
/// </summary>
public class Permit : MonoBehaviour
{
  public static bool Camera = false, RecordAudio = false;

  /// <summary>
  /// Only one request may be outstanding. Result credits the answer to LastRequest, so a second
  /// Request before the first reply would relabel the first result.
  /// </summary>
  static Permission LastRequest = Permission.RECORD_AUDIO;


  void Awake()
  {
    // The granter is added to this GameObject, so it shares this object's lifetime.
    gameObject.AddComponent<NoodlePermissionGranter>();
  }


  void OnEnable()
  {
    NoodlePermissionGranter.PermissionRequestCallback += Result;
  }


  void OnDisable()
  {
    NoodlePermissionGranter.PermissionRequestCallback -= Result;
  }


  /// <summary>
  /// Determines whether permissions should be requested - Camera is only required on Android
  /// </summary>
  /// <returns><c>true</c> if this instance is required, for use on Android only; otherwise, <c>false</c>.</returns>
  public static bool IsRequired()
  {
    // Permission is granted implicitly by the user on installation for iOS and tvOS
    return Application.platform == RuntimePlatform.Android;
  }


  public static void Request(Permission p)
  {
    LastRequest = p;
    NoodlePermissionGranter.GrantPermission(p);
  }


  // Change in state
  void Result(bool granted)
  {
    // It will only ever return the request it was sent - only one request at any time
    switch (LastRequest)
    {
      case Permission.CAMERA:
        Camera = granted;
        break;

      case Permission.RECORD_AUDIO:
        RecordAudio = granted;
        break;

      default:
        LogWrap.LogError("Unknown permission type granted: " + LastRequest);
        break;
    }

    LogWrap.LogFormat(LogCat.Game, "Granted permission ID {0}={1}", LastRequest, granted);
    // Fired after the flags are updated, so listeners see the current Camera and RecordAudio
    // values.
    EventManager.FirePermit(new PermitEventArgs(LastRequest, granted));
  }
}
