// Stands in for the profiler libraries' navigation info prepared for a search in the IDE's code model.
namespace JetBrains.Common.Util.Navigation;

public class NavigationInfoContainer
{
  public NavigationInfoContainer(string typeName, string memberName)
  {
    TypeName = typeName;
    MemberName = memberName;
  }

  public string TypeName { get; }

  /// <summary>The source member: a method, or the property of an accessor.</summary>
  public string MemberName { get; }
}
