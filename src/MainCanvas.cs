using UnityEngine;

public static class MainCanvas
{
  public static readonly Vector2 RefRes = new Vector2(720, 1280); // The canvas's reference resolution
}
