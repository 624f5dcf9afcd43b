// The parts of the challenge mode that Challenge.cs names
public class ChallengeLevel
{
}


public static partial class Challenge
{
  static void Touch()
  {
  }
}


public static class Sector
{
  public static class Chunks
  {
    public static class Surface
    {
      public static void Open()
      {
      }
    }
  }
}
