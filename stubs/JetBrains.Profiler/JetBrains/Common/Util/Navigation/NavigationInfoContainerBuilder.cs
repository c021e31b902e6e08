// Stands in for the profiler libraries' builder of a code-model search from a snapshot function's navigation info: accessors search their property.
using JetBrains.Common.Util.Metadata.Navigation;

namespace JetBrains.Common.Util.Navigation;

public static class NavigationInfoContainerBuilder
{
  public static NavigationInfoContainer Build(CallTreeNavigationInfo info)
  {
    var name = info.MethodName;
    if (name.StartsWith("get_") || name.StartsWith("set_"))
      name = name.Substring(4);
    return new NavigationInfoContainer(info.TypeName, name);
  }
}
