using UnityEngine;
using Xunit;

public class RecordingTests : SceneTest
{
  /// <summary>
  /// Record is set before FirePlay because play checks it at the moment it is fired.
  /// </summary>
  void PlayWithRecordOn()
  {
    Start();
    EveryplayManager.Record = true;
    EventManager.FirePlay();
  }


  [Fact]
  public void PlayStartsRecordingOnlyWhenRecordIsOn()
  {
    Start();
    EventManager.FirePlay();
    Assert.False(EveryplayManager.IsRecording());

    EveryplayManager.Record = true;
    EventManager.FirePlay();
    Assert.True(EveryplayManager.IsRecording());
  }


  [Fact]
  public void KnockoutTakesFourThumbnailsHalfASecondApart()
  {
    PlayWithRecordOn();
    int before = Everyplay.Thumbnails;
    EventManager.FireKnockout();

    // Two thumbnails fall within the first 0.6 seconds, and the other two come within the next two
    // seconds.
    Player.Run(0.6f);
    Assert.Equal(before + 2, Everyplay.Thumbnails);
    Player.Run(2);
    Assert.Equal(before + 4, Everyplay.Thumbnails);
  }


  [Fact]
  public void GameOverStopsSharesAndEndsThumbnails()
  {
    PlayWithRecordOn();
    int before = Everyplay.Thumbnails;
    EventManager.FireKnockout();
    EventManager.FireGameOver();
    Player.Run(2);

    Assert.False(EveryplayManager.IsRecording());
    Assert.Contains("sharing modal shown", Log.ToString());
    // Game over straight after knockout ends the sequence after its first thumbnail.
    Assert.Equal(before + 1, Everyplay.Thumbnails);
  }


  [Fact]
  public void CallsPassOnToTheSdk()
  {
    PlayWithRecordOn();
    EveryplayManager.PauseRecording();
    Assert.True(EveryplayManager.IsPaused());
    EveryplayManager.ResumeRecording();
    Assert.False(EveryplayManager.IsPaused());

    Assert.Equal((1080, 720), (EveryplayManager.ScreenMin, EveryplayManager.RefResMin));
    Assert.True(EveryplayManager.IsRecSupported());
    Assert.True(EveryplayManager.IsSupported());
    Settings.Xiaomi = true;
    Assert.False(EveryplayManager.IsSupported());
  }
}
