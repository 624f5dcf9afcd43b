using UnityEngine;
using UnityEngine.EventSystems;

// The maker's shared helpers
namespace Crystal
{
  public enum LogCat { Game }


  public static class LogWrap
  {
    public static void Log(LogCat cat, string msg)
    {
      Debug.Log("[" + cat + "] " + msg);
    }


    public static void LogFormat(LogCat cat, string format, params object[] args)
    {
      Log(cat, string.Format(format, args));
    }


    public static void LogError(string msg)
    {
      Debug.LogError(msg);
    }


    public static void LogErrorFormat(string format, params object[] args)
    {
      LogError(string.Format(format, args));
    }
  }


  public static class XInput
  {
    const float DragThreshRef = 10, DpiRef = 160; // The drag threshold in pixels at a reference dpi


    /// <summary>
    /// Scales the UI's pixel drag threshold with the screen's dpi
    /// </summary>
    public static void PxlThreshOverride()
    {
      EventSystem.current.pixelDragThreshold = (int)(DragThreshRef * Screen.dpi / DpiRef);
    }
  }
}
