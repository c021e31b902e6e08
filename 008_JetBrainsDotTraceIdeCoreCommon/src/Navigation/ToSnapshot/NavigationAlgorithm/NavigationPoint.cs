using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm
{
  /// <summary>
  /// A snapshot function found for a code element: its name as shown to the user and its id.
  /// </summary>
  public class NavigationPoint
  {
    public NavigationPoint(string name, FunctionUIDm fuid)
    {
      Name = name;
      Fuid = fuid;
    }

    public string Name { get; }

    public FunctionUIDm Fuid { get; }
  }
}
