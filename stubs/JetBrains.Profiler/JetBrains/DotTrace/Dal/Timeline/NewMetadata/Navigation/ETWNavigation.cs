// Stands in for the profiler libraries' navigation info of a function named as runtime events name it.
using JetBrains.Common.Util.Metadata.Navigation;

namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Navigation;

public static class ETWNavigation
{
  public static CallTreeNavigationInfo BuildCallTreeNavigationInfoFromETW(string methodName, string namespaceAndType, string signature) =>
    new(namespaceAndType, methodName);
}
