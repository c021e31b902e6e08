/*
 * Names where a profiling configuration comes from: a custom application, the startup project, or
 * tests.
 */
namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public enum ConfigurationSource
  {
    CustomApplication,
    StartupProject,
    Tests
  }
}
