// Stands in for the platform's kind of .NET runtime a package's files are extracted for.

namespace JetBrains.Util.Storage.Packages;

public enum JetClrImplementation
{
  NetFramework,
  NetCore,
}
