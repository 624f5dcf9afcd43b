// Stand-in for the Android local notifications plug-in: it keeps and logs each scheduled
// notification, and CancelAll clears them.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Enums
{
  public enum NotificationIcon { Diamond }
}

namespace Assets.SimpleAndroidNotifications
{
  public static class NotificationManager
  {
    public static readonly List<(TimeSpan Delay, string Title, string Text)> Scheduled = new List<(TimeSpan, string, string)>();

    public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
    {
      Scheduled.Add((delay, title, message));
      Debug.Log(string.Format("Notification in {0}s: {1} - {2}", delay.TotalSeconds, title, message));
    }

    public static void CancelAll()
    {
      Scheduled.Clear();
      Debug.Log("Notifications cancelled");
    }
  }
}
