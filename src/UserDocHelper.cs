/*
 * Splits "file#entry" paths at the first '#' and checks that the outer file exists.
 */
using System;
using System.IO;

namespace Support
{
  public static class UserDocHelper
  {
    public static string GetFilePath(string path)
    {
      return path.Split('#')[0].Trim();
    }

    public static bool IsValidPath(string path)
    {
      return File.Exists(GetFilePath(path));
    }
  }
}
