/// <summary>
/// The game's events: the scripts subscribe to them, and the Fire methods raise them
/// </summary>
public static class EventManager
{
  /// <summary>
  /// The events share these delegate types. GenericAction carries nothing, and each of the others
  /// takes one args object.
  /// </summary>
  public delegate void GenericAction();
  public delegate void NotifyAction(NotifyEventArgs e);
  public delegate void PermitAction(PermitEventArgs e);
  public delegate void WaitAction(WaitEventArgs e);
  public delegate void ModalMsgAction(ModalMsgEventArgs e);
  public delegate void PurchasedAction(PurchasedEventArgs e);
  public delegate void ShieldShowerAction(ShieldShowerEventArgs e);

  /// <summary>
  /// These events are static, so subscribers stay attached across scene loads until they are
  /// removed. The tests reset their backing fields through reflection.
  /// </summary>
  public static event GenericAction OnPlay, OnKnockout, OnGameOver;
  public static event NotifyAction OnNotify;
  public static event PermitAction OnPermit;
  public static event WaitAction OnWait;
  public static event ModalMsgAction OnModalMsg;
  public static event PurchasedAction OnPurchased;
  public static event ShieldShowerAction OnShieldShower;


  /// <summary>
  /// Each Fire method invokes its event synchronously, in subscription order, and does nothing when
  /// the event has no subscriber.
  /// </summary>
  public static void FirePlay() { OnPlay?.Invoke(); }
  public static void FireKnockout() { OnKnockout?.Invoke(); }
  public static void FireGameOver() { OnGameOver?.Invoke(); }
  public static void FireNotify(NotifyEventArgs e) { OnNotify?.Invoke(e); }
  public static void FirePermit(PermitEventArgs e) { OnPermit?.Invoke(e); }
  public static void FireWait(WaitEventArgs e) { OnWait?.Invoke(e); }
  public static void FireModalMsg(ModalMsgEventArgs e) { OnModalMsg?.Invoke(e); }
  public static void FirePurchased(PurchasedEventArgs e) { OnPurchased?.Invoke(e); }
  public static void FireShieldShower(ShieldShowerEventArgs e) { OnShieldShower?.Invoke(e); }
}
