using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's avatars: which are unlocked and which is selected, kept in PlayerPrefs
/// </summary>
public static class Avatars
{
  const int Total = 86;
  static readonly int[] Free = { 0, 1, 44, 61 }; // Not sold, so never locked
  const string KeyUnlock = "AvatarUnlock", KeyIdx = "AvatarIdx";

  public static event EventManager.GenericAction OnNewSelection;


  // The selected avatar
  public static int Idx
  {
    get { return PlayerPrefs.GetInt(KeyIdx); }
    set { PlayerPrefs.SetInt(KeyIdx, value); }
  }


  public static int GetTotal()
  {
    return Total;
  }


  public static bool IsPurchasable(int idx)
  {
    return idx >= 0 && idx < Total && Array.IndexOf(Free, idx) < 0;
  }


  static bool IsUnlocked(int idx)
  {
    return !IsPurchasable(idx) || Convert.ToBoolean(PlayerPrefs.GetInt(KeyUnlock + idx));
  }


  public static bool IsUnlocksOwned(int[] idxs)
  {
    return idxs.All(IsUnlocked);
  }


  public static void SetUnlocks(int idx)
  {
    PlayerPrefs.SetInt(KeyUnlock + idx, 1);
  }


  public static void SetUnlocks(int[] idxs)
  {
    foreach (int idx in idxs)
      SetUnlocks(idx);
  }


  public static void FireNewSelection()
  {
    OnNewSelection?.Invoke();
  }
}
