/*
 * Registers Notify's event handler once, when this Unity component first awakes.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
  void Awake()
  {
    Notify.Init();
  }
}
