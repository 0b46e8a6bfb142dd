/*
 * Maps each record name to a file of that name in Application.persistentDataPath. Save creates the
 * folder first, and Read throws if the file is missing, so callers check with CheckEx before
 * reading, as GlobalManager does.
 */
using System.IO;
using UnityEngine;

namespace ElbetixTools
{
  /// <summary>
  /// Small records kept as text files, by name, in Application.persistentDataPath.
  /// </summary>
  public static class FileOps
  {
    private static string path(string name)
    {
      return Path.Combine(Application.persistentDataPath, name);
    }

    public static bool CheckEx(string name)
    {
      return File.Exists(path(name));
    }

    public static string Read(string name)
    {
      return File.ReadAllText(path(name));
    }

    public static void Save(string name, string text)
    {
      Directory.CreateDirectory(Application.persistentDataPath);
      File.WriteAllText(path(name), text);
    }

    public static void Delete(string name)
    {
      File.Delete(path(name));
    }
  }
}
