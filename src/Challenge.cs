/*
 * Keeps static challenge state (a level array, an index into it, and fixed constants); Completed
 * turns true once the index reaches the array length.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public static partial class Challenge {
  public static ChallengeLevel[] Levels { get; private set; }
  public static int LevelId { get; private set; }
  /// <summary>
  /// Reading this after Completed is true indexes past the array's end and throws.
  /// </summary>
  private static ChallengeLevel Level => Levels[LevelId];
  public static bool Completed => LevelId >= Levels.Length;
  public static int ChallengeId { get; private set; }
  private static int ChunkId; const int ChunkInit = -1;
  public const int Milestone = 10;
  const string KoReason = "ChallengeEnd";

  static EventManager.GenericAction uq = Touch,
                                    ur = Sector.Chunks.Surface.Open;

}
