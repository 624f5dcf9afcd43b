using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a new device: PlayerPrefs are empty and the stand-ins hold nothing; Start
// launches the game, with the scene that the example builds. The log and the events that the scene
// raises are kept for the test to read.
public abstract class SceneTest
{
  protected readonly StringWriter Log = new StringWriter();
  protected readonly List<object> Events = new List<object>();

  protected SceneTest()
  {
    Console.SetOut(Log);
    Console.SetError(Log);
    PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "playerprefs-tests.txt");
    PlayerPrefs.DeleteAll();
    Settings.Xiaomi = false;
    EveryplayManager.Record = false;
    Everyplay.StopRecording();
    NoodlePermissionGranter.UserRefuses = false;
    NotificationManager.Scheduled.Clear();
    Analytics.Events.Clear();
  }


  // A new launch of the game: no handler on its events, the store not up yet, and the scene
  // starting on its first frame
  protected void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
  {
    foreach (Type type in new[] { typeof(EventManager), typeof(Avatars) })
      foreach (EventInfo e in type.GetEvents())
        type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    foreach (string name in new[] { "StoreController", "StoreExtensions", "IsIapOwned" })
      typeof(Shop).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    Application.platform = platform;
    Program.LoadScene();
    EventManager.OnNotify += Events.Add;
    EventManager.OnPermit += Events.Add;
    EventManager.OnWait += Events.Add;
    EventManager.OnModalMsg += Events.Add;
    EventManager.OnPurchased += Events.Add;
    EventManager.OnShieldShower += Events.Add;
    Avatars.OnNewSelection += () => Events.Add("NewSelection");
    Player.Frame();
  }
}
