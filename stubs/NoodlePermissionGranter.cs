// Stand-in for the Android runtime permission dialog plug-in: it answers each request through
// the callback with the user's answer, granted unless the example or a test says the user refuses.
using System;
using UnityEngine;

public enum Permission { CAMERA, RECORD_AUDIO }

public class NoodlePermissionGranter : MonoBehaviour
{
  public static event Action<bool> PermissionRequestCallback;
  public static bool UserRefuses;

  public static void GrantPermission(Permission permission)
  {
    Debug.Log("Permission dialog for " + permission + ": " + (UserRefuses ? "refused" : "granted"));
    PermissionRequestCallback?.Invoke(!UserRefuses);
  }
}
