// Stand-in for the Unity engine: only the members that the game's scripts call, plus the frame loop
// (Player) and the scene (SceneManager) that the example and the tests drive in the engine's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
  public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer, Android, TizenPlayer }

  public static class Application
  {
    // The player that the host plays: chosen by the example and the tests
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static bool isEditor => false;
  }

  public static class Screen
  {
    public static int width => 1080;
    public static int height => 1920;
    public static float dpi => 320;
  }

  public static class Time
  {
    public static float time { get; internal set; }
  }

  public static class Mathf
  {
    public static int Min(int a, int b) => Math.Min(a, b);
  }

  public struct Color
  {
    public float r, g, b, a;
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
  }

  public struct Vector2
  {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
  }

  public static class Debug
  {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
  }

  // Kept in a small file outside the repository, so that values last between runs as on a device
  public static class PlayerPrefs
  {
    public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "playerprefs.txt");
    static Dictionary<string, int> values;

    static Dictionary<string, int> Values => values ??= File.Exists(FilePath)
      ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => int.Parse(p[1]))
      : new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int value) ? value : defaultValue;

    public static void SetInt(string key, int value)
    {
      Values[key] = value;
      Save();
    }

    public static void DeleteAll()
    {
      values = new Dictionary<string, int>();
      Save();
    }

    static void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
      File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }
  }

  public class WaitForSeconds
  {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public class GameObject
  {
    public string name;
    public GameObject(string name) { this.name = name; }

    // Awake and OnEnable run now, Start before the component's first frame
    public T AddComponent<T>() where T : MonoBehaviour, new()
    {
      T component = new T { gameObject = this };
      SceneManager.Components.Add(component);
      component.Send("Awake");
      component.Send("OnEnable");
      return component;
    }
  }

  public class MonoBehaviour
  {
    bool isEnabled = true;
    internal bool started;
    public GameObject gameObject { get; internal set; }

    public bool enabled
    {
      get => isEnabled;
      set
      {
        if (value == isEnabled)
          return;
        isEnabled = value;
        Send(value ? "OnEnable" : "OnDisable");
      }
    }

    // Runs to the first yield now, then on the frames that its yields wait for
    public void StartCoroutine(IEnumerator routine) => Player.Step(routine);

    internal void Send(string message) =>
      GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
  }

  // The host's frame loop
  public static class Player
  {
    const float FrameTime = 1 / 60f;
    internal static readonly List<(IEnumerator Routine, float WakeAt)> Routines = new List<(IEnumerator, float)>();
    static readonly Queue<Action> NextFrame = new Queue<Action>();

    internal static void Later(Action action) => NextFrame.Enqueue(action);

    internal static void Step(IEnumerator routine)
    {
      if (routine.MoveNext())
        Routines.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
    }

    public static void Frame()
    {
      Time.time += FrameTime;
      foreach (MonoBehaviour component in SceneManager.Components.Where(c => c.enabled && !c.started).ToList())
      {
        component.started = true;
        component.Send("Start");
      }
      foreach (var routine in Routines.Where(r => Time.time >= r.WakeAt).ToList())
      {
        Routines.Remove(routine);
        Step(routine.Routine);
      }
      for (int n = NextFrame.Count; n > 0; n--)
        NextFrame.Dequeue()();
    }

    public static void Run(float seconds)
    {
      for (float end = Time.time + seconds; Time.time < end;)
        Frame();
    }
  }
}

namespace UnityEngine.SceneManagement
{
  public static class SceneManager
  {
    internal static readonly List<MonoBehaviour> Components = new List<MonoBehaviour>();

    // Ends the scene before, disabling its components and stopping their coroutines; the host then builds the new one
    public static void LoadScene(string sceneName)
    {
      foreach (MonoBehaviour component in Components)
        component.enabled = false;
      Components.Clear();
      Player.Routines.Clear();
      Debug.Log("Scene " + sceneName + " loaded");
    }
  }
}

namespace UnityEngine.EventSystems
{
  public class EventSystem : MonoBehaviour
  {
    public static EventSystem current { get; private set; }
    public int pixelDragThreshold = 10;

    void OnEnable() { current = this; }
  }
}

namespace UnityEngine.Analytics
{
  public static class Analytics
  {
    // Each custom event: its name and data
    public static readonly List<string> Events = new List<string>();

    public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
    {
      string e = customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
      Events.Add(e);
      Debug.Log("Analytics: " + e);
    }
  }
}
