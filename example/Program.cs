// The start: does the engine's part and no more. It builds the scene as the game's Unity scene
// holds it, runs its frames, and passes each line that the user types to the call that the game's
// buttons and gameplay make, printing the log and each event that the scene raises.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
  /// <summary>
  /// Printed at start, and again whenever Handle rejects a line because the command is unknown or
  /// its argument fits no case guard.
  /// </summary>
  const string Lines = "Lines: play | knockout | gameover | record on|off | pause | resume | share | buy ITEM|AVATAR_INDEX"
    + " | price ITEM|AVATAR_INDEX | restore | permit CAMERA|RECORD_AUDIO [refuse] | notify on|off | schedule SECONDS KEY | wait SECONDS";

  /// <summary>
  /// LoadScene sets this, so the buy and price commands reach the current scene's Shop. It is null
  /// before the first load.
  /// </summary>
  public static Shop Shop { get; private set; }


  // The scene's game objects and their components; they start on the first frame
  public static void LoadScene()
  {
    // This must run before any component is added, because loading clears the scene's component
    // list and coroutines.
    SceneManager.LoadScene("Main");
    // The EventSystem is added first so that EventSystem.current is set before the Game
    // components' Awake and OnEnable run inside AddComponent.
    new GameObject("EventSystem").AddComponent<EventSystem>();
    GameObject game = new GameObject("Game");
    game.AddComponent<PlatformManager>();
    Shop = game.AddComponent<Shop>();
    game.AddComponent<Permit>();
    game.AddComponent<EveryplayManager>();
  }


  static void Main(string[] args)
  {
    int i = Array.IndexOf(args, "--platform");
    if (i >= 0)
      Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);

    // Handlers are subscribed before the scene is built, so events raised from Awake, OnEnable or
    // the first frame's Start are printed too.
    PrintEvents();
    LoadScene();
    Player.Frame();
    Console.WriteLine(Lines);

    string line;
    while ((line = Console.ReadLine()) != null)
    {
      // Extra spaces are dropped. A blank line skips Handle but still runs a frame, and missing
      // arguments reach Handle as null.
      string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length > 0 && !Handle(words[0], words.ElementAtOrDefault(1), words.ElementAtOrDefault(2)))
        Console.WriteLine(Lines);
      Player.Frame();
    }
  }


  static bool Handle(string command, string arg, string arg2)
  {
    // Enum.TryParse would also accept digits, so a number is taken only as an avatar index. Items
    // and permissions are parsed, ignoring case, only from non-numbers: "buy 3" gives index 3 and
    // "buy shield10" gives ShopItem.Shield10.
    bool isIdx = int.TryParse(arg, out int idx);
    ShopItem item = 0;
    bool isItem = !isIdx && Enum.TryParse(arg, true, out item);
    Permission permission = 0;
    bool isPermission = !isIdx && Enum.TryParse(arg, true, out permission);

    switch (command)
    {
      case "play": EventManager.FirePlay(); break;
      case "knockout": EventManager.FireKnockout(); break;
      case "gameover": EventManager.FireGameOver(); break;
      // The when guards send a wrong or missing argument to default, so "record maybe" prints
      // Lines instead.
      case "record" when arg == "on" || arg == "off": EveryplayManager.Record = arg == "on"; break;
      case "pause": EveryplayManager.PauseRecording(); break;
      case "resume": EveryplayManager.ResumeRecording(); break;
      case "share": EveryplayManager.ShowSharingModal(); break;
      case "buy" when isIdx: Shop.BuyProduct(idx); break;
      case "buy" when isItem: Shop.BuyProduct(item); break;
      case "price" when isIdx: Console.WriteLine("Price " + Shop.GetPriceString(idx)); break;
      case "price" when isItem:
        Console.WriteLine("Price " + Shop.GetPriceString(item) + ", discount " + Shop.GetDiscount(item)
          + (Shop.IsAvatarPack(item) ? ", unlocked " + Shop.IsAvatarPackUnlocked(item) : ""));
        break;
      case "restore": Shop.RestorePurchases(); break;
      case "permit" when isPermission:
        // This is set on every permit command, so a request without "refuse" is granted even after
        // an earlier refusal.
        NoodlePermissionGranter.UserRefuses = arg2 == "refuse";
        Permit.Request(permission);
        break;
      case "notify" when arg == "on" || arg == "off": Settings.SetNotify(arg == "on"); break;
      case "schedule" when double.TryParse(arg, out double secs) && arg2 != null: Notify.Schedule(secs, arg2); break;
      // Frames of 1/60 s run until that much game time has passed, so "wait 1" runs about 60
      // frames and the loop then adds one more.
      case "wait" when float.TryParse(arg, out float seconds): Player.Run(seconds); break;
      default: return false;
    }
    return true;
  }


  static void PrintEvents()
  {
    EventManager.OnPlay += () => Print("Play", null);
    EventManager.OnKnockout += () => Print("Knockout", null);
    EventManager.OnGameOver += () => Print("GameOver", null);
    EventManager.OnNotify += e => Print("Notify", e);
    EventManager.OnPermit += e => Print("Permit", e);
    EventManager.OnWait += e => Print("Wait", e);
    // Loc.Get falls back to the key itself, so a missing string prints its key.
    EventManager.OnModalMsg += e => Print("ModalMsg", e, Loc.Get(e.TitleKey) + ": " + Loc.Get(e.MsgKey));
    EventManager.OnPurchased += e => Print("Purchased", e);
    EventManager.OnShieldShower += e => Print("ShieldShower", e);
    Avatars.OnNewSelection += () => Print("NewSelection", null);
  }


  static void Print(string name, object e, string text = null)
  {
    // The args object's public fields are listed by reflection, for example "Event Permit
    // Permission=CAMERA Granted=True".
    string fields = e == null ? "" : " " + string.Join(" ", e.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(e)));
    Console.WriteLine("Event " + name + fields + (text == null ? "" : " \"" + text + "\""));
  }
}
