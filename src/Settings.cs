using System;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs
/// </summary>
public static class Settings
{
  public static bool Xiaomi = false; // The store build that has no purchasing service
  const string KeyNotify = "Notify", KeyNotifyRequested = "NotifyRequested";


  public static bool GetNotify()
  {
    return Convert.ToBoolean(PlayerPrefs.GetInt(KeyNotify, 1));
  }


  public static void SetNotify(bool enable)
  {
    PlayerPrefs.SetInt(KeyNotify, Convert.ToInt32(enable));
    EventManager.FireNotify(new NotifyEventArgs(enable));
  }


  // Whether a notification was ever requested
  public static bool GetNotifyRequested()
  {
    return Convert.ToBoolean(PlayerPrefs.GetInt(KeyNotifyRequested));
  }


  public static void SetNotifyRequested()
  {
    PlayerPrefs.SetInt(KeyNotifyRequested, 1);
  }
}
