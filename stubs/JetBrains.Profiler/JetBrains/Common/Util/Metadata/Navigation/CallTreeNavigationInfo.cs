// Stands in for the profiler libraries' description of where a snapshot function is declared: its type and method name.
namespace JetBrains.Common.Util.Metadata.Navigation;

public class CallTreeNavigationInfo
{
  public CallTreeNavigationInfo(string typeName, string methodName)
  {
    TypeName = typeName;
    MethodName = methodName;
  }

  /// <summary>Namespace-qualified type name, nested types joined by '+'.</summary>
  public string TypeName { get; }

  public string MethodName { get; }
}
