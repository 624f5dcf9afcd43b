using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Enums;
using System;
using UnityEngine;
using Crystal;

/// <summary>
/// Schedules local Android notifications. Init must run before OnNotify events are fired, or they
/// are missed.
/// </summary>
public static class Notify
{
  const string Title = "Oopstacles";


  static EventManager.NotifyAction vm;


  public static void Init()
  {
    EventManager.OnNotify += OnNotify;
  }


  static void OnNotify(NotifyEventArgs e)
  {
    if (e.Enable)
      Register();
    else
      Unregister();
  }


  public static void Register()
  {
    // Permission is granted by the user implicitly when the app is installed
    // Settings.GetNotify() is used to check whether or not a notification should be made
  }


  public static void Unregister()
  {
    NotificationManager.CancelAll();
  }


  public static bool IsRegistered()
  {
    return true; // Android: If user had granted notification permission, this is now always true
  }


  public static void Schedule(double secs, string locKey)
  {
    // Make an Android notification schedule request, even if the request is rejected immediately
    bool schedReq = !Settings.GetNotifyRequested();

    // schedReq is read before this block sets the flag. The very first call therefore schedules
    // even if GetNotify is false.
    if (!Settings.GetNotifyRequested())
    {
      Register();
      Settings.SetNotifyRequested();
    }

    // && binds tighter than ||. This schedules when notifications are enabled, or on the first
    // call ever.
    if (Settings.GetNotify() && IsRegistered() || schedReq)
    {
      // The delay is relative to now. For example, secs = 3600 fires one hour after this call.
      NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(secs), Title, Loc.Get(locKey), new Color(0.486f, 0.808f, 1), NotificationIcon.Diamond);

      LogWrap.LogFormat(LogCat.Game, "Scheduled a notification to occur {0}s from now", secs);
    }
  }
}
