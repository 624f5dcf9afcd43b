public enum ModalMsgId { None }


public class NotifyEventArgs
{
  public readonly bool Enable;
  public NotifyEventArgs(bool enable) { Enable = enable; }
}


public class PermitEventArgs
{
  public readonly Permission Permission;
  public readonly bool Granted;
  public PermitEventArgs(Permission permission, bool granted) { Permission = permission; Granted = granted; }
}


// Waiting on (input disabled) or off for the transaction with this ID
public class WaitEventArgs
{
  public readonly bool On;
  public readonly string Id;
  public readonly object Data;
  public readonly float Delay;
  public WaitEventArgs(bool on, string id, object data, float delay) { On = on; Id = id; Data = data; Delay = delay; }
}


// Shows or hides a modal message: its title and message are localisation keys
public class ModalMsgEventArgs
{
  public readonly bool Show;
  public readonly string TitleKey, MsgKey;
  public readonly ModalMsgId Id;
  public ModalMsgEventArgs(bool show, string titleKey, string msgKey, ModalMsgId id) { Show = show; TitleKey = titleKey; MsgKey = msgKey; Id = id; }
}


public class PurchasedEventArgs
{
  public readonly string ProductId;
  public PurchasedEventArgs(string productId) { ProductId = productId; }
}


// Shields showered on the player: the count, a bonus, and whether they are a reward rather than bought
public class ShieldShowerEventArgs
{
  public readonly int Count, Bonus;
  public readonly bool Reward;
  public ShieldShowerEventArgs(int count, int bonus, bool reward) { Count = count; Bonus = bonus; Reward = reward; }
}
