/*
 * Compares names ignoring case under the current culture; two nulls count as equal.
 */
namespace Support
{
  static internal class Helper
  {
    public static bool EqualNames(string left, string right)
    {
      return string.Compare(left, right, true) == 0;
    }
  }
}
