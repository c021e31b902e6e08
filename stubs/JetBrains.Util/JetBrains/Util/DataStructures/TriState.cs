// Stand-in for the platform's three-valued answer: true, false or not known.
namespace JetBrains.Util.DataStructures
{
  public enum TriState
  {
    Unknown,
    True,
    False,
    Yes = True,
    No = False,
    Unsure = Unknown,
  }
}
