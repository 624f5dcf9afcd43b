using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Localised text: the English strings table, Strings.txt, one "key=text" a line
/// </summary>
public static class Loc
{
  static Dictionary<string, string> Strings;


  public static string Get(string key)
  {
    if (Strings == null)
      using (var reader = new StreamReader(typeof(Loc).Assembly.GetManifestResourceStream("Strings.txt")))
        Strings = reader.ReadToEnd().Split('\n').Where(l => l.Contains('=')).Select(l => l.TrimEnd('\r').Split('=', 2)).ToDictionary(p => p[0], p => p[1]);

    string text;
    return Strings.TryGetValue(key, out text) ? text : key;
  }
}
