/*
 * These tests check notifications and permissions on a started scene. The first scheduled
 * notification is sent regardless of the setting, turning the setting off cancels all scheduled
 * notifications, and on Android each permission answer is kept and raised as a Permit event.
 */
using System;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class NotifyPermitTests : SceneTest
{
  [Fact]
  public void TurningNotificationsOffCancelsThemAll()
  {
    Start();
    // A notification is scheduled first so that turning the setting off has one to cancel.
    Notify.Schedule(60, "Err");
    Settings.SetNotify(false);

    Assert.False(Assert.Single(Events.OfType<NotifyEventArgs>()).Enable);
    Assert.Empty(NotificationManager.Scheduled);
  }


  [Fact]
  public void FirstRequestAlwaysSendsLaterOnesFollowTheSetting()
  {
    Start();
    Settings.SetNotify(false);
    Notify.Schedule(60, "Err");

    // The key "Err" is scheduled with the text "Error". This first request is sent although
    // notifications are off, and it marks NotifyRequested.
    Assert.Equal((TimeSpan.FromSeconds(60), "Error"), NotificationManager.Scheduled.Select(n => (n.Delay, n.Text)).Single());
    Assert.True(Settings.GetNotifyRequested());
    Notify.Schedule(30, "Err");
    Assert.Single(NotificationManager.Scheduled);
    Settings.SetNotify(true);
    Notify.Schedule(30, "Err");
    Assert.Equal(2, NotificationManager.Scheduled.Count);
  }


  [Fact]
  public void PermitRecordsTheUsersAnswerOnAndroid()
  {
    Start(RuntimePlatform.Android);
    Permit.Request(Permission.CAMERA);
    // This is set between the two requests, so the camera is granted and audio is refused.
    NoodlePermissionGranter.UserRefuses = true;
    Permit.Request(Permission.RECORD_AUDIO);

    Assert.True(Permit.Camera);
    Assert.False(Permit.RecordAudio);
    Assert.Equal(new[] { (Permission.CAMERA, true), (Permission.RECORD_AUDIO, false) }, Events.OfType<PermitEventArgs>().Select(e => (e.Permission, e.Granted)));
    Assert.True(Permit.IsRequired());
    // IsRequired follows the current platform, so switching to iPhone changes the answer without a
    // new launch.
    Application.platform = RuntimePlatform.IPhonePlayer;
    Assert.False(Permit.IsRequired());
  }
}
